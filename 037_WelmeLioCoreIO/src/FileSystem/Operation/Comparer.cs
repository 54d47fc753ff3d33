using System;

using WelmeLio.Core.IO.FileSystem.Constant;
using WelmeLio.Core.IO.FileSystem.Structure;

namespace WelmeLio.Core.IO.FileSystem.Operation
{
	/// <summary>
	/// This comparer's job is to take 2 directory models and compare then to construct a 3rd model.
	/// This model should not be volatile, but can be saved off, one way to use it is as an action model to run against a file system.
	/// </summary>
	public class Comparer
	{
		/// <summary>
		/// These are ways that we compare. The request for creating an new vs. an old object or a different one or a not different one. 
		/// NOTES: This is more complicated then this simple logic. For example 3 significant comparisons NoDifference, Different, Unkown(Maybe).
		///  NoDifference - means that the greater then or less then test use in the attempt to determin oldest and newest...
		/// </summary>
		public enum Difference
		{
			/// <summary>If both of the same files have a date stamp that is greater then one is newer. Will cause new (newer, different) file to be cloned to the output directory model.</summary>
			Newer,
			/// <summary>If both of the same files have a date stamp that is greater then one is newer. Will cause old (older, different) file to be cloned to the output directory model.</summary>
			Older,
			/// <summary>If both have the same date time stamps, then they are either different or same. Different will cause left side to be cloned to the output directory model.</summary>
			Different,
			/// <summary>If both have the same date time stamps, then they are either different or same. Same will cause left side to be cloned to the output directory model.</summary>
			Same 
		}
		
		/// <summary>
		/// This tells us requested which side, or both sides based on the relationship between the two.
		/// </summary>
		public enum Source
		{
			/// <summary>Will add files based on relationship of file from the left side directory to the output model.</summary>
			Left,
			/// <summary>Will add files based on relationship of file from the right side directory to the output model.</summary>
			Right,
			/// <summary>Will add files based on relationship of files from both sides directories to the output directory model.</summary>
			Both
		}
		
		private CompareDeapth _compDeapth;
		private Source _srcSide;
		private Difference _diffRequired;
		
		/// <summary>
		/// Initialize the comparer.<br />
		/// FileSource = Both<br />
		/// RelationShip = Same<br />
		/// CompareDeapth = Shallow<br />
		/// </summary>
		public Comparer()
		{
			_compDeapth = CompareDeapth.Shallow;
			_srcSide = Comparer.Source.Both;
			_diffRequired = Comparer.Difference.Same;
		}
		
		/// <summary>
		/// The intent of this property is to tell the comparers that either we are to be informed by size and date, or size, date and version.
		/// </summary>
		public CompareDeapth CompareDeapth
		{
			get
			{
				return _compDeapth;
			}
			set
			{
				_compDeapth = value;
			}
		}
	
		/// <summary>
		/// A compare will produce 3 objects that relate the similarity to the output model. 
		/// Specify the relateship of the file to be included with the output model. 
		/// Note that any specified relationship can be accompanied by a left or right source.
		/// </summary>
		public Difference RelationShip
		{
			get
			{
				return _diffRequired;
			}
			set
			{
				_diffRequired = value;
			}
		}

		/// <summary>
		/// Block the compare behind this property. Left, they are both...
		/// </summary>
		public Source FileSource
		{
			get
			{
				return _srcSide;
			}
			set
			{
				_srcSide = value;
			}
		}

		#region Compare the directory models.

		/// <summary>
		/// Set all the properties of the comparer then call this to compare and build an output model. The output is in the first parameter.
		/// </summary>
		///<param name="dirOutput">Where we are going to write the new model built up by the settings in comarer.</param>
		///<param name="dirLeft">One model</param>
		///<param name="dirRight">Another model</param>
		public int Compare(DirectoryRecord dirOutput, DirectoryRecord dirLeft, DirectoryRecord dirRight)
		{
			return IterateDirectory(dirOutput, dirLeft, dirRight);
		}
		
		///<summary>
		///Iterate both models at once in relationship to eachother. Variables are kept, so that the first of an element which is not found can be determined. 
		///For example: Both models go 1,2,3,5,6. The next element in the left is 4. If 4 is found in the right model, then the pointer location which would be said match is severaly repositioned in the right model. 
		///This repositioning works good for the case when there are only 4 elements. 
		///But what about when there are 5 elements missing, the trick in this code is that the algoritm's variables are only repositioned based on trying a match of all comming elements.
		///</summary>
		private int IterateDirectory(DirectoryRecord dirDest, DirectoryRecord dirLeft, DirectoryRecord dirRight)
		{
			int nModifications = 0;
			// -1 marks a missing side; the tests below treat it the same as an empty directory.
			int nLeftCount = -1;
			int nRightCount = -1;
			if (dirLeft != null)
			{
				nLeftCount = dirLeft.Files.Count;
			}
			if (dirRight != null)
			{
				nRightCount = dirRight.Files.Count;
			}
			// When one side is empty, every entry from the other side is passed through with null
			// for the missing side, so ProcessFile's single-sided rules apply; directories are
			// cloned and walked recursively.
			if (nLeftCount < 1)
			{
				if (nRightCount >= 1)
				{
					for (int x = 0; x < nRightCount; x++)
					{
						if(dirRight.Files[x].IsDirectory() == true)
						{
							DirectoryRecord _dirClone = (DirectoryRecord)dirRight.Files[x].Clone();
							// The cloned directory is added to the output before its contents are
							// walked, so the recursion can fill it.
							dirDest.Files.Add(_dirClone);
							nModifications += IterateDirectory(_dirClone, null, (DirectoryRecord)dirRight.Files[x]);
						} else {
							nModifications += ProcessFile(dirDest, null, dirRight.Files[x]);
						}
					}
				}
			} else if (nRightCount < 1) {
				for (int x = 0; x < nLeftCount; x++)
				{
					if(dirLeft.Files[x].IsDirectory() == true)
					{
						DirectoryRecord _dirClone = (DirectoryRecord)dirLeft.Files[x].Clone();
						dirDest.Files.Add(_dirClone);
						nModifications += IterateDirectory(_dirClone, (DirectoryRecord)dirLeft.Files[x], null);
					} else {
						nModifications += ProcessFile(dirDest, dirLeft.Files[x], null);
					}
				}
			} else {
				int x = 0, y = 0;
				// The runners hold the indexes of the last matched pair; on a mismatch the code
				// checks whether one side has reached the other's runner name.
				int nLyRuner = 0, nRyRuner = 0;
				bool bBeenProcessed = false;
				FileRecord fileLeftRunner = dirLeft.Files[0];
				FileRecord fileRightRunner = dirRight.Files[0];
				// Both indexes advance together, unless an unmatched entry holds the other side back,
				// and the loop stops when either side runs out, so entries past the shorter side are
				// handled after the loop.
				for (; x < nLeftCount && y < nRightCount; x++, y++)
				{
					FileRecord fileLeft = dirLeft.Files[x];
					FileRecord fileRight = dirRight.Files[y];
					bBeenProcessed = false;
					// Names are compared ignoring case.
					if (String.Compare(fileLeft.Name, fileRight.Name, true) == 0)
					{//both as we'd expect... no reposition required.
						nLyRuner = x;
						nRyRuner = y;
						fileLeftRunner = dirLeft.Files[nLyRuner];
						fileRightRunner = dirRight.Files[nRyRuner];
						bBeenProcessed = true;
					}
					else if (String.Compare(fileLeft.Name, fileRightRunner.Name, true) == 0)//No match, test, left matches right runner
					{
						// Left entries after the last match and before x are treated as missing on the
						// right; y is then reset to the right runner so that pair is compared
						// again.
						for (int jcntr = (nLyRuner + 1); jcntr < x; jcntr++)
						{
							if (dirLeft.Files[jcntr].IsDirectory() == true)
							{
								DirectoryRecord _dirClone = (DirectoryRecord)dirLeft.Files[jcntr].Clone();
								dirDest.Files.Add(_dirClone);
								nModifications += IterateDirectory(_dirClone, (DirectoryRecord)dirLeft.Files[jcntr], null);
							} else {
								nModifications += ProcessFile(dirDest, dirLeft.Files[jcntr], null);//we are way off, we will pick up here at both left and the right runner at j=1
							}
							// This adds one more for each passed-over entry, on top of whatever
							// ProcessFile returns.
							nModifications++;
						}
						y = nRyRuner;
						fileRight = dirRight.Files[y];
						nLyRuner = x;
						fileLeftRunner = fileLeft;
						bBeenProcessed = true;
					}
					else if (String.Compare(fileRight.Name, fileLeftRunner.Name, StringComparison.OrdinalIgnoreCase) == 0) //Left is out of order, test right matches left runner
					{
						for(int kcntr = (nRyRuner + 1); kcntr < y; kcntr++)
						{
							if (dirRight.Files[kcntr].IsDirectory() == true)
							{
								DirectoryRecord _dirClone = (DirectoryRecord)dirRight.Files[kcntr].Clone();
								dirDest.Files.Add(_dirClone);
								nModifications += IterateDirectory(_dirClone, null, (DirectoryRecord)dirRight.Files[kcntr]);
							} else {
								nModifications += ProcessFile(dirDest, null, dirRight.Files[kcntr]);//we are way off, we will pick up here at both right and the left runner at k=1
							}
						}
						x = nLyRuner;
						fileLeft = dirLeft.Files[x];
						nRyRuner = y;
						fileRightRunner = fileRight;
						bBeenProcessed = true;
					}
					else if (String.Compare(fileLeft.Name, fileRight.Name) < 0)//No runner match, the left sorts first so has no match on the right
					{
						if (fileLeft.IsDirectory() == true)
						{
							DirectoryRecord _dirClone = (DirectoryRecord)fileLeft.Clone();
							dirDest.Files.Add(_dirClone);
							nModifications += IterateDirectory(_dirClone, (DirectoryRecord)fileLeft, null);
						} else {
							nModifications += ProcessFile(dirDest, fileLeft, null);
						}
						// The right entry is compared again with the next left one.
						y--;
					}
					else//No runner match, the right sorts first so has no match on the left
					{
						if (fileRight.IsDirectory() == true)
						{
							DirectoryRecord _dirClone = (DirectoryRecord)fileRight.Clone();
							dirDest.Files.Add(_dirClone);
							nModifications += IterateDirectory(_dirClone, null, (DirectoryRecord)fileRight);
						} else {
							nModifications += ProcessFile(dirDest, null, fileRight);
						}
						// The left entry is compared again with the next right one.
						x--;
					}
					// A mismatch with neither runner name matching has gone out alone above, so
					// only matched pairs are compared here.
					if (bBeenProcessed == true)
					{
						if(fileLeft.IsDirectory() == true)
						{
							DirectoryRecord _dirClone = (DirectoryRecord)fileLeft.Clone();
							dirDest.Files.Add(_dirClone);
							// Matching directories are cloned into the output and compared
							// recursively, so every matched directory appears in the output even
							// if nothing inside it qualifies.
							nModifications += IterateDirectory(_dirClone, (DirectoryRecord)fileLeft, (DirectoryRecord)fileRight);
						} else {
							nModifications += ProcessFile(dirDest, fileLeft, fileRight);
						}
					}
				}
				for (; x < nLeftCount; x++)
				{
					if (dirLeft.Files[x].IsDirectory() == true)
					{
						DirectoryRecord _dirClone = (DirectoryRecord)dirLeft.Files[x].Clone();
						dirDest.Files.Add(_dirClone);
						nModifications += IterateDirectory(_dirClone, (DirectoryRecord)dirLeft.Files[x], null);
					} else {
						nModifications += ProcessFile(dirDest, dirLeft.Files[x], null);
					}
				}
				for (; y < nRightCount; y++)
				{
					if (dirRight.Files[y].IsDirectory() == true)
					{
						DirectoryRecord _dirClone = (DirectoryRecord)dirRight.Files[y].Clone();
						dirDest.Files.Add(_dirClone);
						nModifications += IterateDirectory(_dirClone, null, (DirectoryRecord)dirRight.Files[y]);
					} else {
						nModifications += ProcessFile(dirDest, null, dirRight.Files[y]);
					}
				}
			}
			return nModifications;
		}

		#endregion
			
		private int ProcessFile(DirectoryRecord dirDest, FileRecord fileLeft, FileRecord fileRight)
		{
			int nModifications = 0;
			if (fileLeft != null)
			{
				if (fileRight != null)
				{
					// Positive means left ranks above right, negative means right ranks above;
					// which values count depends on CompareDeapth.
					int nTestDirection = FileRecord.Compare(fileLeft, fileRight, _compDeapth);
					switch (_diffRequired)
					{
						case Difference.Newer :
							switch(_srcSide)
							{
								case Source.Left :
									// Newer takes from the chosen side only when that side ranks
									// above the other, so with Both at most one of the pair is
									// added.
									if (nTestDirection > 0) ///is left fiel newer
									{
										dirDest.Files.Add((FileRecord)fileLeft.Clone());
									}
									break;
								case Source.Right :
									if (nTestDirection < 0) ///is right file newer
									{
										dirDest.Files.Add((FileRecord)fileRight.Clone());
									}
									break;
								case Source.Both :
									if (nTestDirection > 0) ///is left file newer
									{
										dirDest.Files.Add((FileRecord)fileLeft.Clone());
									}
									if ( nTestDirection < 0) ///is right file newer
									{
										dirDest.Files.Add((FileRecord)fileRight.Clone());
									}
									break;
								default :
									break;
							}
							break;
						case Difference.Older :
							switch(_srcSide)
							{
								case Source.Left :
									if (nTestDirection < 0) ///is left file older
									{
										dirDest.Files.Add((FileRecord)fileLeft.Clone());
									}
									break;
								case Source.Right :
									if (nTestDirection > 0) ///is right file older
									{
										dirDest.Files.Add((FileRecord)fileRight.Clone());
									}
									break;
								case Source.Both :
									if (nTestDirection < 0) ///is left file older
									{
										dirDest.Files.Add((FileRecord)fileLeft.Clone());
									}
									if ( nTestDirection > 0) ///is right file older
									{
										dirDest.Files.Add((FileRecord)fileRight.Clone());
									}
									break;
								default :
									break;
							}
							break;
						// Same and Different ignore FileSource and always clone the left record.
						case Difference.Same :
							if (nTestDirection == 0)
							{
								dirDest.Files.Add((FileRecord)fileLeft.Clone());
							}
							break;
						case Difference.Different :
							if (nTestDirection != 0)
							{
								dirDest.Files.Add((FileRecord)fileLeft.Clone());
							}
							break;
						default :
							break;
					}
				} else {
					// A file on only one side is added for every relationship except Same, as long
					// as FileSource includes that side.
					if (_srcSide == Source.Left || _srcSide == Source.Both)
					{
						if (_diffRequired != Difference.Same ) ///only in the event of unique or unspecified should we add
						{
							dirDest.Files.Add((FileRecord)fileLeft.Clone());
						}
					}
				}
			} else if (fileRight != null) {
				if (_srcSide == Source.Right || _srcSide == Source.Both)
				{
					if (_diffRequired != Difference.Same) ///only in the event of unique or unspecified should we add
					{
						dirDest.Files.Add((FileRecord)fileRight.Clone());
					}
				}
			}
			// Never changed here, so only Comparer's per-entry increments make up the total from
			// Compare.
			return nModifications;
		}
	}
}
