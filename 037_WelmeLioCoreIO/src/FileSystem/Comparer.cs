using System.Collections;

namespace WelmeLio.Core.IO.FileSystem
{
	/// <summary>
	/// Provides a file/directory comparison
	/// </summary>
	public class Comparer
	{
		#region Members & Types

		/// <summary>
		/// A copy-source's relationship to the destination.
		/// </summary>
		public enum Difference
		{
			/// <summary>
			/// The file is newer that the destination file
			/// </summary>
			Newer,

			/// <summary>
			/// The file is older than the destination file
			/// </summary>
			Older,

			/// <summary>
			/// The file's size, date, time, or contents is different
			/// </summary>
			Different,

			/// <summary>
			/// The file is the same in all respects
			/// </summary>
			Same
		}

		/// <summary>
		/// The source of the copy.
		/// </summary>
		public enum Source
		{
			/// <summary>
			/// Source is left side
			/// </summary>
			Left,

			/// <summary>
			/// Source is right side
			/// </summary>
			Right,

			/// <summary>
			/// Source is both sides
			/// </summary>
			Both
		}

		/// <summary>
		/// Controls the way in which files are compared
		/// </summary>
		private File.CompareDeapth		compDeapth;
		
		/// <summary>
		/// Default source/output
		/// </summary>
		private Source					srcSide;
		
		/// <summary>
		/// Filter based on attributes
		/// </summary>
		private Difference				diffRequired;
		#endregion

		#region Construction

		/// <summary>
		/// Default constructor
		/// </summary>
		public Comparer()
		{
			// Defaults select files whose name, size and last write time all match, output from
			// both sides.
			compDeapth		= File.CompareDeapth.Shallow;
			srcSide			= Source.Both;
			diffRequired	= Difference.Same;
		}
		#endregion
		
		#region Properties

		/// <summary>
		/// Gets or sets the way in which files are to be compared.
		/// </summary>
		public File.CompareDeapth CompareDeapth
		{
			// Read by ProcessFile on every matched pair, so changing it mid-compare mixes
			// comparison rules.
			get {return compDeapth;}
			set {compDeapth = value;}
		}
		
		/// <summary>
		/// The source of output files.
		/// </summary>
		public Source FileSource
		{
			// Decides which side's unmatched or winning files reach the output; Both lets either
			// side contribute.
			get {return srcSide;}
			set {srcSide = value;}
		}
		
		/// <summary>
		/// The relationship of the copy source to the destination.
		/// </summary>
		public Difference RelationShip
		{
			// Same and Different clone only the left file; Newer and Older clone the side chosen
			// by FileSource.
			get {return diffRequired;}
			set {diffRequired = value;}
		}
		#endregion

		#region Operations
		
		/// <summary>
		/// Compares two directories & copies the appropriate files to the output
		/// directory.
		/// </summary>
		/// <param name="dirOutput">The directory into which the appropriate files
		/// should be copied</param>
		/// <param name="dirLeft">The left directory to be compared</param>
		/// <param name="dirRight">The right directory to be compared</param>
		/// <returns>The number of differing files found</returns>
		public int Compare(Directory dirOutput, Directory dirLeft, Directory dirRight)
		{
			// Process the files, comparing both directories, sub-directories as they are found
			return IterateDirectory(dirOutput, dirLeft, dirRight);
		}

		// Like the ol' doubly-linked list algorithm, iterate the directories finding matches
		private int IterateDirectory(Directory dirDest, Directory dirLeft, Directory dirRight)
		{
			// Return value of ProcessFile is always zero, so most of this count comes from the
			// forward-match increment only.
			int				dFound	= 0;
			// -1 marks an absent directory so it falls into the same branch as an empty one (count
			// below 1).
			int				dLeft	= -1;
			int				dRight	= -1;
			
			// If only one, iterate right and add to output
			if (dirLeft != null)
			{
				// Reading Files may trigger a device refresh through CheckState before the count
				// is taken.
				dLeft = dirLeft.Files.Count;
			}

			if (dirRight != null)
			{	
				dRight = dirRight.Files.Count;
			}

			// Degenerate cases
			if (dLeft < 1)
			{
				// No left
				if (dRight >= 1)
				{
					// Every right entry is unmatched here, so each file goes through ProcessFile
					// with a null left side.
					for (int iR = 0; iR < dRight; ++iR)
					{
						// If not a directory add to the destination
						if (dirRight.Files[iR].IsDirectory() == false)
						{
							// With a null left file, output depends on FileSource being Right or
							// Both and RelationShip not being Same.
							dFound += ProcessFile(dirDest, null, dirRight.Files[iR]);
							continue;
						}

						// Create an equivalent directory in dest,
						Directory	dirNew		= (Directory)dirRight.Files[iR].Clone();
						
						// Add to destination directory
						dirDest.Files.Add(dirNew);
						
						// Recurse into the child directory, there's nothing to match
						dFound += IterateDirectory(dirNew, null, (Directory)dirRight.Files[iR]);
					}
				}
			}
			else if (dRight < 1)
			{
				// Mirror of the right-only case; left entries are passed with a null right side.
				for (int iL = 0; iL < dLeft; ++iL)
				{	
					// If not a directory add to the destination
					if (dirLeft.Files[iL].IsDirectory() == false)
					{
						// With a null right file, output depends on FileSource being Left or Both
						// and RelationShip not being Same.
						dFound += ProcessFile(dirDest, dirLeft.Files[iL], null);
						continue;
					}

					// Create an equivalent directory in dest,
					Directory	dirNew		= (Directory)dirLeft.Files[iL].Clone();

					// Add to destination directory
					dirDest.Files.Add(dirNew);
						
					// Recurse into the child directory, there's nothing to match
					dFound += IterateDirectory(dirNew, (Directory)dirLeft.Files[iL], null);
				}
			}
			else
			{
				// Both directories are valid, find and sort each file
				// Angle brackets highlight matching regions
				//     ^         ^
				// LEFT =======> RIGHT
				int	iBegL = 0;		// Match start, in left
				// The walk assumes both lists are in the same name order; it only looks back to
				// the last match, not ahead.
				int	iBegR = 0;		// Match start, in right
				int	iEndL = 0;		// Match endpoint, in left
				int iEndR = 0;		// Match endpoint, in right
				
				// Safe compare items
				File fileLeft	= dirLeft.Files[0];
				// Holds the last matched pair so later items can be tested against it for forward
				// and backward matches.
				File fileRight	= dirRight.Files[0];

				// Interate until no more left/right items
				while (iBegL < dLeft && iEndR < dRight)
				{
					// Names
					File	fileL;
					// bMatch decides whether the current pair is compared or recursed into at the
					// bottom of the loop.
					File	fileR;
					bool	bMatch	= false;
					
					// fileLeft & fileRight copies are to limit off range exceptions
					fileL			= dirLeft.Files[iBegL];
					// Both sides advance together unless an unmatched item held one back, so
					// iBegL and iEndR need not hold the same value at this point.
					fileR			= dirRight.Files[iEndR];
					
					// Initial match
					if (string.Compare(fileL.Name, fileR.Name, true) == 0)
					{
						// A name match at the same position resets both match markers to this
						// pair.
						iEndL		= iBegL;
						iBegR		= iEndR;
						fileLeft	= dirLeft.Files[iEndL];
						fileRight	= dirRight.Files[iBegR];
						bMatch		= true;
					}		
					// Forward match
					else if (string.Compare(fileL.Name, fileRight.Name, true) == 0)
					{
						// Add items between iBegL and iEndL
						for (int i = iEndL + 1; i < iBegL; ++i)
						{
							// If not a directory add to the destination
							if (dirLeft.Files[i].IsDirectory() == false)
							{
								dFound += ProcessFile(dirDest, dirLeft.Files[i], null);
							}
							else
							{
								// Create an equivalent directory in dest,
								Directory	dirNew		= (Directory)dirLeft.Files[i].Clone();
						
								// Add to destination directory
								dirDest.Files.Add(dirNew);
							
								// Recurse into the child directory, there's nothing to match
								dFound += IterateDirectory(dirNew, (Directory)dirLeft.Files[i], null);
							}

							// Increment copied count
							++dFound;
						}
			
						// Keep spanned states
						iEndR = iBegR;
						// Resets the right cursor to the last right match, so the right side is
						// rewalked from there.
						fileR = dirRight.Files[iEndR];
						iEndL = iBegL;
						fileLeft = fileL;
						bMatch = true;
					}
					// Backward match
					else if (string.Compare(fileR.Name, fileLeft.Name, true) == 0)
					{
						// Copy items between iBegR and iEndR
						for (int i = iBegR + 1; i < iEndR; ++i)
						{
							// If not a directory add to the destination
							if (dirRight.Files[i].IsDirectory() == false)
							{
								// Unmatched right items go out with a null left side; the continue
								// skips the recursion below.
								dFound		+= ProcessFile(dirDest, null, dirRight.Files[i]);
								continue;
							}

							// Create an equivalent directory in dest,
							Directory	dirNew		= (Directory)dirRight.Files[i].Clone();

							// Add to destination directory
							dirDest.Files.Add(dirNew);
							
							// Recurse into the child directory, there's nothing to match
							dFound += IterateDirectory(dirNew, null, (Directory)dirRight.Files[i]);
						}
			
						// Keep spanned states
						iBegL			= iEndL;
						// Resets the left cursor to the last left match so the left side is
						// rewalked from there.
						fileL			= dirLeft.Files[iBegL];
						iBegR			= iEndR;
						fileRight		= fileR;
						bMatch			= true;
					}
					// No match, the left sorts first so has no match on the right
					else if (string.Compare(fileL.Name, fileR.Name, true) < 0)
					{
						if (fileL.IsDirectory() == false)
						{
							dFound		+= ProcessFile(dirDest, fileL, null);
						}
						else
						{
							Directory	dirNew		= (Directory)fileL.Clone();
							dirDest.Files.Add(dirNew);
							dFound += IterateDirectory(dirNew, (Directory)fileL, null);
						}

						// The right item is compared again with the next left one
						--iEndR;
					}
					// No match, the right sorts first so has no match on the left
					else
					{
						if (fileR.IsDirectory() == false)
						{
							dFound		+= ProcessFile(dirDest, null, fileR);
						}
						else
						{
							Directory	dirNew		= (Directory)fileR.Clone();
							dirDest.Files.Add(dirNew);
							dFound += IterateDirectory(dirNew, null, (Directory)fileR);
						}

						// The left item is compared again with the next right one
						--iBegL;
					}
					
					// Unmatched items with no forward or backward match went out alone above;
					// only matched pairs reach this.
					if (bMatch == true)
					{
						// If matching directories, recurse
						if (fileL.IsDirectory() == true)
						{
							// The clone copies only name, size, times and attributes; its children
							// are filled by the recursion.
							Directory	dirNew		= (Directory)fileL.Clone();

							// Add to destination directory
							dirDest.Files.Add(dirNew);
							
							// Recurse into the child directories
							dFound += IterateDirectory(dirNew, (Directory)fileL, (Directory)fileR);
						}
						else
						{
							// Check the file file's date/time & or size and copy if newer/larger
							// Compare in existing directories
							dFound += ProcessFile(dirDest, fileL, fileR);
						}
					}

					// Step both sides
					++iBegL;
					// Both cursors step together, unless an unmatched item held one back; the loop
					// ends at the shorter list, and trailing items of the longer one are handled
					// after it.
					++iEndR;
				}

				// Trailing left items have nothing to match
				for (int i = iBegL; i < dLeft; ++i)
				{
					if (dirLeft.Files[i].IsDirectory() == false)
					{
						dFound += ProcessFile(dirDest, dirLeft.Files[i], null);
						continue;
					}

					Directory	dirNew		= (Directory)dirLeft.Files[i].Clone();
					dirDest.Files.Add(dirNew);
					dFound += IterateDirectory(dirNew, (Directory)dirLeft.Files[i], null);
				}

				// Trailing right items have nothing to match
				for (int i = iEndR; i < dRight; ++i)
				{
					if (dirRight.Files[i].IsDirectory() == false)
					{
						dFound += ProcessFile(dirDest, null, dirRight.Files[i]);
						continue;
					}

					Directory	dirNew		= (Directory)dirRight.Files[i].Clone();
					dirDest.Files.Add(dirNew);
					dFound += IterateDirectory(dirNew, null, (Directory)dirRight.Files[i]);
				}
			}

			// Directories added to dirDest are not counted; only the increments inside the loop
			// add to this.
			return dFound;
		}

		// Uses the settings to perform a file based copy
		private int	ProcessFile(Directory dirDest, File fileLeft, File fileRight)
		{
			// Never incremented, so ProcessFile always returns zero regardless of what it adds.
			int		fCopied		= 0;

			// At most one of the two files is null here; both null adds nothing.
			if (fileLeft != null)
			{
				// cond follows File.Compare: positive when the left file sorts after the right, by
				// name then size then write time.
				if (fileRight != null)
				{
					// Condition flags
					int cond	= File.Compare(fileLeft, fileRight, compDeapth);
					
					// Newer and Older treat a positive cond as left newer; a larger size also
					// gives a positive cond before times are checked.
					switch (diffRequired)
					{
						// Files with equal cond are never output in Newer mode, whatever the
						// source side.
						case Difference.Newer:
							// Source picks which side may win; a file from the other side is never
							// output here.
							switch (srcSide)
							{
								// Left always outputs if newer
								case Source.Left:
									// Left is output only when it compares greater than right.
									if (cond > 0)
									{
										// Process as LEFT:NEWER
										dirDest.Files.Add((File)fileLeft.Clone());
									}
									// Falls out with no output when the right side is newer or the
									// same.
									break;
								
								// Right always outputs if newer
								case Source.Right:
									// Right is output only when it compares greater than left.
									if (cond < 0)
									{
										// Process as RIGHT:NEWER
										dirDest.Files.Add((File)fileRight.Clone());
									}
									// Falls out with no output when the left side is newer or the
									// same.
									break;
								
								// Recurse both sides outputting if newer
								case Source.Both:
									// At most one of the two checks below can be true, so one file
									// is output per pair.
									if (cond > 0)
									{
										// Process as LEFT:NEWER
										dirDest.Files.Add((File)fileLeft.Clone());
									}

									// Exclusive with the check above since cond cannot be both
									// positive and negative.
									if (cond < 0)
									{
										// Process as RIGHT:NEWER
										dirDest.Files.Add((File)fileRight.Clone());
									}
									// Equal pairs add nothing in Both mode.
									break;
							}
							// Ends Newer handling; cond is not reused after this switch.
							break;

						// Older is the mirror of Newer: the side that compares smaller is output.
						case Difference.Older:
							// Source picks the side whose older file may be output.
							switch (srcSide)
							{
								// Left always outputs if older
								case Source.Left:
									// Left is output only when it compares smaller than right.
									if (cond < 0)
									{
										// Process as LEFT:OLDER
										dirDest.Files.Add((File)fileLeft.Clone());
									}
									// Falls out when left is newer or equal.
									break;
								
								// Right always outputs if older
								case Source.Right:
									// Right is output only when it compares smaller than left.
									if (cond > 0)
									{
										// Process as RIGHT:OLDER
										dirDest.Files.Add((File)fileRight.Clone());
									}
									// Falls out when right is newer or equal.
									break;
								
								// Recurse both sides outputting if older
								case Source.Both:
									// One of the two checks below fires per unequal pair.
									if (cond < 0)
									{
										// Process as LEFT:OLDER
										dirDest.Files.Add((File)fileLeft.Clone());
									}

									// Exclusive with the left check above.
									if (cond > 0)
									{
										// Process as RIGHT:OLDER
										dirDest.Files.Add((File)fileRight.Clone());
									}
									// Equal pairs add nothing in Both mode.
									break;
							}
							// Ends Older handling.
							break;

						// FileSource is ignored; only the left copy is output.
						case Difference.Same:
							// Equality depends on CompareDeapth; with Name only the names must
							// match.
							if (cond == 0)
							{
								// Copy from Left, or Right, doesnt matter
								dirDest.Files.Add((File)fileLeft.Clone());
							}
							// Unequal pairs add nothing in Same mode.
							break;

						// FileSource is ignored; only the left copy is output.
						case Difference.Different:
							// Any inequality, such as size alone, counts as different.
							if (cond != 0)
							{
								// Copy from Left, or Right, doesnt matter
								dirDest.Files.Add((File)fileLeft.Clone());
							}
							// Equal pairs add nothing in Different mode.
							break;
					}
				}
				else if (srcSide == Source.Left || srcSide == Source.Both)
				{
					// Only process when differences are okay
					if (diffRequired != Difference.Same)
					{
						// Deal with LEFT:LEFT		
						dirDest.Files.Add((File)fileLeft.Clone());
					}					
				}
			}
			else if (fileRight != null)
			{
				// RIGHT:RIGHT and BOTH:RIGHT
				if (srcSide == Source.Right || srcSide == Source.Both)
				{
					// Unmatched files count as differences, so only Same mode drops them.
					if (diffRequired != Difference.Same)
					{
						// The clone has no parent, so the collection's Add decides how it is
						// attached.
						dirDest.Files.Add((File)fileRight.Clone());
					}
				}
			}
			
			// Always zero; callers summing this get no file count from it.
			return fCopied;
		}
		#endregion
	}
}
