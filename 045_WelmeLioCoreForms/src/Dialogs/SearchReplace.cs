using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Forms.Collections;

namespace WelmeLio.Core.Forms.Dialogs
{
	/// <summary>
	/// Modeless dialog providing standard features regarding searching
	/// and replacing a Find Expression.
	/// </summary>
	/// <remarks>
	/// Join events from the event list on search actions and dialog events
	/// and retrieve data from the properties to interfact
	/// to any document or data your program will require.
	/// </remarks>
	public class SearchReplace
	{
		#region Types

			#region Enumerations

				/// <summary>
				/// Method for determining the find expression.
				/// </summary>
				public enum Meathod
				{
                    /// <summary>
                    /// Direct comparison; whole words, exact key matches.
                    /// </summary>
					Normal,

                    /// <summary>
                    /// Wild-centric comparison; '*' = ".*", '?' = ".".
                    /// </summary>
					WildCard,

                    /// <summary>
                    /// Complex regular expression find methodology.
                    /// </summary>
					RegEx
				}

				/// <summary>
				/// Where to search within provided data.
				/// </summary>
				public enum Scope
				{
                    /// <summary>
                    /// Search all data within document.
                    /// </summary>
					Document,

                    /// <summary>
                    /// Search only within some defined selection. Selection
                    /// is customly defined by program, SearchReplace.SearchIn
                    /// is provided as a suggestion.
                    /// </summary>
					Selection
				}

				/// <summary>
				/// Where to look for the find expression, iterates in particular direction
				/// when searching.
				/// </summary>
				public enum Direction
				{
                    /// <summary>
                    /// Search backwards through document.
                    /// </summary>
					Up,

                    /// <summary>
                    /// Search forwards through document.
                    /// </summary>
					Down
				}

			#endregion

			#region Event Arguments

                /// <summary>
                /// Argument containing action requested to perform by user.
                /// </summary>
				public class SearchActionEventArgs : EventArgs
				{
					#region Enumerations

						/// <summary>
						/// Action requested by user.
						/// </summary>
						public enum Action
						{
                            /// <summary>
                            /// Search document according to parameters once.
                            /// </summary>
							FindNext,

                            /// <summary>
                            /// Replace match according to parameters found the last time the dialog
                            /// was validated.
                            /// </summary>
                            /// <remarks>
                            /// The user can replace non-matching data!, the program must check if
                            /// it is a match and respond accordingly.
                            /// </remarks>
							Replace,

                            /// <summary>
                            /// Replace all matches of search expression with replace expression
                            /// according to parameters.
                            /// </summary>
							ReplaceAll,
						}

					#endregion

					#region Variables
					
						/// <summary>
						/// Action requested by user.
						/// </summary>
						private Action actEvent;

					#endregion

					#region Methods

						/// <summary>
						/// Creates an instance of event args.
						/// </summary>
						/// <param name="actEvent">Action to request.</param>
						internal SearchActionEventArgs( Action actEvent )
						{
							this.actEvent = actEvent;
						}

					#endregion

					#region Properties

						/// <summary>
						/// Action to request.
						/// </summary>
						public Action SearchAction
						{
							get
							{
								return this.actEvent;
							}
						}

					#endregion
				}

			#endregion

			#region Custom Exceptions

				/// <summary>
				/// Exception from find or replace expression
				/// </summary>
				public class FindExpressionException : System.ApplicationException
				{
                    /// <summary>
                    /// Appropriately pass message & wrapped exception to base class.
                    /// </summary>
                    /// <param name="strMessage">User message.</param>
                    /// <param name="expRegex">Wrapped exception for more details on error.</param>
					public FindExpressionException( string strMessage, ArgumentException expRegex )
						: base( strMessage, expRegex )
					{
					}
				}

		    #endregion

			#region Delegates

                /// <summary>
                /// Event handler for action requests for a search & replace operation.
                /// </summary>
                /// <param name="sender">Search & Replace object the event fired in.</param>
                /// <param name="saeaArguments">Specific argument containing requested action.</param>
				public delegate void SearchActionDelegate( object sender, SearchActionEventArgs saeaArguments );

			#endregion

		#endregion

		#region Variables
		
			/// <summary>
			/// Current precompiled regular expression for search parameters,
			/// instance created once when requested for speed improvement.
			/// </summary>
			private Regex reSearchExp;

            /// <summary>
            /// Set when the form is currently shown, null otherwise.
            /// The existence of this form determines it's visiblity state.
            /// </summary>
            private SearchReplace_Form srfCurrent;

            /// <summary>
            /// Version stamp of having last read changes from the form.
            /// </summary>
            private int nFormVersion = -1;
		
			/// <summary>
			/// Find what member variable.
			/// </summary>
			private string strFindWhat = String.Empty;

            /// <summary>
            /// FindWhat MRU member variable.
            /// </summary>
            private string strFindWhatMRU = String.Empty;

			/// <summary>
			/// Replace with member variable.
			/// </summary>
			private string strReplaceWith = String.Empty;

            /// <summary>
            /// ReplaceWith MRU member variable.
            /// </summary>
            private string strReplaceWithMRU = String.Empty;

            /// <summary>
            /// Flag for replace search type.
            /// </summary>
            private bool bReplaceEnabled = false;
		
			/// <summary>
			/// Search in member variable.
			/// </summary>
			private string strSearchIn = String.Empty;
		
			/// <summary>
			/// Search scope member variable.
			/// </summary>
			private Scope scopeSearch = Scope.Document;
		
			/// <summary>
			/// Whole word only member variable.
			/// </summary>
			private bool bWholeWordOnly = false;
		
			/// <summary>
			/// Match case member variable.
			/// </summary>
			private bool bMatchCase = false;
		
			/// <summary>
			/// Search meathod member variable.
			/// </summary>
			private Meathod meathodSearch = Meathod.Normal;
		
			/// <summary>
			/// Search direction member variable.
			/// </summary>
			private Direction directionSearch = Direction.Down;
		
			/// <summary>
			/// Search action event handler.
			/// </summary>
			private SearchActionDelegate eventSearchAction;

            /// <summary>
            /// Dialog opened event handler.
            /// </summary>
            private EventHandler eventDialogOpened;

            /// <summary>
            /// Dialog closed event handler.
            /// </summary>
            private EventHandler eventDialogClosed;

		#endregion

		#region Methods
		
			/// <summary>
			/// Creates an instance of SearchReplace.Form
			/// </summary>
            /// <remarks>
            /// Constructor can't create any events because it can't
            /// call any virtual functions.
            /// </remarks>
			public SearchReplace()
			{
			}

			#region Dialog fuinctions

                /// <summary>
                /// Determines whether or not the dialog already exists 
                /// and is visible to the end user.
                /// </summary>
                /// <returns>True if the dialog is showing, false otherwise.</returns>
                public bool IsDialogVisible()
				{
					return ( this.srfCurrent != null && this.srfCurrent.Visible );
				}

				/// <summary>
				/// Shows the dialog. If already shown it simply activates the form.
				/// </summary>
                /// <param name="frmParent">Owner of dialog.</param>
                /// <remarks>
                /// Fires OnDialogOpened event.
                /// </remarks>
                public void Show( Form frmParent )
				{
					if ( this.srfCurrent == null )
					{
						// A new form is created only when none exists; repeated Show calls reuse
						// and just activate the current one.
						this.srfCurrent = new SearchReplace_Form( this );
						this.srfCurrent.Owner = frmParent;

						// End user opens the dialog
                        this.OnDialogOpened( EventArgs.Empty );

                        // Copy vars to dialog
                        this.Form_Write();

						// Make sure & handle when it gets closed.
						this.srfCurrent.Closing+= new System.ComponentModel.CancelEventHandler( this.srfCurrent_Closing );
						// Both handlers are attached before Show so a close at any point still
						// copies the dialog values back and clears srfCurrent.
						this.srfCurrent.Closed+= new EventHandler( this.srfCurrent_Closed );

						// Show the dialog
						this.srfCurrent.Show();
					}

					// Make sure the form is focused				
					this.srfCurrent.Activate();
				}

				/// <summary>
				/// Attempt to focus the dialog, if it is shown already.
				/// </summary>
                /// <remarks>
                /// You don't have to call this function before Show(),
                /// SearchReplace::Show() does this for you.
                /// </remarks>
                public void Activate()
				{
					if ( this.srfCurrent != null )
					{
						this.srfCurrent.Activate();
					}
				}
	
				/// <summary>
				/// Hides the dialog, if it currently exists.
				/// </summary>
                public void Hide()
				{
					if ( this.srfCurrent != null )
					{
                        this.srfCurrent.Close();
					}

					// The reference and version are reset even when Close returned without raising
					// Closed, so a later Show always starts from a fresh form.
					this.srfCurrent = null;
                    // -1 never equals a live form's version, so the next form is treated as
                    // changed until written or read.
                    this.nFormVersion = -1;
				}
	
				/// <summary>
				/// Fires a find action. Same as if the user
				/// hits the find next button.
				/// </summary>
                /// <remarks>
                /// If the dialog is shown the dialog is
                /// updated with the current find data.
                /// 
                /// You may fire this from any event you like, even
                /// without OnSearchAction.
                /// </remarks>
                public void FireFindNext()
				{
					// The host only hears of this if a SearchAction handler is attached; otherwise
					// the call does nothing.
					this.OnSearchAction( new SearchActionEventArgs( SearchActionEventArgs.Action.FindNext ) );
				}

				/// <summary>
				/// Fires a replace action. Same as if the user
				/// hits the replace button.
				/// </summary>
                /// <remarks>
                /// If the dialog is shown the dialog is
                /// updated with the current replace data.
                ///
                /// You may fire this from any event you like, even
                /// without OnSearchAction.
                /// </remarks>
                public void FireReplace()
				{
					this.OnSearchAction( new SearchActionEventArgs( SearchActionEventArgs.Action.Replace ) );
				}
	
				/// <summary>
				/// Fires a replace all action. Same as if the user
				/// hits the replace all button.
				/// </summary>
                /// <remarks>
                /// If the dialog is shown the dialog is
                /// updated with the current replace all data.
                ///
                /// You may fire this from any event you like, even
                /// without OnSearchAction.
                /// </remarks>
				public void FireReplaceAll()
				{
					this.OnSearchAction( new SearchActionEventArgs( SearchActionEventArgs.Action.ReplaceAll ) );
				}

			#endregion

			#region Properties

                /// <summary>
                /// Determines whether the dialog has been modified.
                /// </summary>
                private bool FormHasChanged
                {
                    get
                    {
                        // The dialog bumps ChangeVersion on edits; a mismatch with the version
                        // last read or written means the member fields are behind the form. With
                        // no form shown this is always false.
                        return ( this.srfCurrent != null && this.nFormVersion != this.srfCurrent.ChangeVersion );
                    }
                }

                /// <summary>
                /// Gets and Sets the expression used for finding data,
                /// depending on the current search & replace options.
                /// </summary>
                public string FindWhat
				{
					get
					{
						return this.strFindWhat;
					}
					set
					{
						this.strFindWhat = value;
						this.reSearchExp = null;
					}
				}

                /// <summary>
                /// Gets and Sets the expression used for finding data  
                /// stored with MRU data.
                /// </summary>
                public string FindWhatMRU
                {
                    get
                    {
                        return this.strFindWhatMRU;
                    }
                    set
                    {
                        this.strFindWhatMRU = value;
                        // Setting the MRU list also makes its top entry the current find text, so
                        // a host that restores only the MRU list still gets a matching FindWhat.
                        this.strFindWhat = MRUList.GetTop( this.strFindWhatMRU );
                        this.reSearchExp = null;
                    }
                }

                /// <summary>
                /// Gets and sets if and which controls are enabled for
                /// search or search & replace dialog.
                /// </summary>
                public bool ReplaceEnabled
                {
                    get
                    {
                        return this.bReplaceEnabled;
                    }
                    set
                    {
                        this.bReplaceEnabled = value;
                    }
                }

                /// <summary>
                /// Gets and Sets the replace expression.
                /// </summary>
                public string ReplaceWith
                {
                    get
                    {
                        return this.strReplaceWith;
                    }
                    set
                    {
                        this.strReplaceWith = value;
                    }
                }

                /// <summary>
                /// Gets and Sets the replace expression with MRU data included.
                /// </summary>
                public string ReplaceWithMRU
                {
                    get
                    {
                        return this.strReplaceWithMRU;
                    }
                    set
                    {
                        this.strReplaceWithMRU = value;
                        // The top MRU entry becomes the current replacement text, as with
                        // FindWhatMRU.
                        this.strReplaceWith = MRUList.GetTop( this.strReplaceWithMRU );
                    }
                }

                /// <summary>
                /// Gets the actual expression used to replace
                /// match fragments with, regardless of the search meathod used.
                /// </summary>
                public string ReplaceWithExp
				{
					get
					{
						switch( this.meathodSearch )
						{
							// Normal and WildCard replace with the text exactly as entered; only
							// RegEx mode translates line-break tokens and escapes.
							case Meathod.Normal: // default
							case Meathod.WildCard:
							{
								return this.strReplaceWith;
							}
						} // meathodSearch

						// else RegEx
						Regex r = new Regex( LineBreak.ExpressionString.Replace( @"\", @"\\" ) );

						// Line-break tokens are swapped for Environment.NewLine first, then
						// Regex.Unescape turns escapes such as \t into real characters, so the
						// result is literal replacement text rather than a pattern.
						try
						{
							return Regex.Unescape( r.Replace( this.strReplaceWith, Environment.NewLine ) );
						}
						catch( ArgumentException expInner )
						{
							throw new FindExpressionException( "There is an error in the replace expression.", expInner );
						}
					}
				}

                /// <summary>
                /// Gets and Sets where the search should look for the expression,
                /// ie entire document, or selected text.
                /// </summary>
                /// <remarks>
                /// It is the responsibility for the search routine to set
                /// the selection in the appropriate place before doing
                /// the search.
                /// </remarks>
                public Scope SearchScope
				{
					get
					{
						return this.scopeSearch;
					}
					set
					{
						this.scopeSearch = value;
					}
				}

                /// <summary>
                /// Gets and Sets the text provided, based off selection
                /// of SearchText variable.
				/// </summary>
                /// <remarks>
                /// This is a suggestion; the program itself may
                /// load any text it chooses. It should be consistent
                /// with the search scope value.
                /// 
                /// If SearchText is Scope.Document this property is ignored.
                /// </remarks>
                public string SearchIn
				{
					get
					{
						return this.strSearchIn;
					}
					set
					{
						this.strSearchIn = value;
					}
				}

                /// <summary>
                /// Gets and Sets whether the expression
                /// is a whole word or not.
                /// </summary>
                public bool WholeWordOnly
				{
					get
					{
						return this.bWholeWordOnly;
					}
					set
					{
						this.bWholeWordOnly = value;
						this.reSearchExp = null;
					}
				}

                /// <summary>
                /// Gets and Sets whether the expression is case-sensitive.
                /// </summary>
                public bool MatchCase
				{
					get
					{
						return this.bMatchCase;
					}
					set
					{
						this.bMatchCase = value;
						this.reSearchExp = null;
					}
				}

                /// <summary>
                /// Gets and Sets the method of how the expression should be
                /// interpreted by the find routine.
                /// </summary>
                public Meathod SearchMeathod
				{
					get
					{
						return this.meathodSearch;
					}
					set
					{
						this.meathodSearch = value;
						this.reSearchExp = null;
					}
				}

                /// <summary>
                /// Gets and Sets the planar direction in the document the
                /// search should be iterating.
                /// </summary>
                /// <remarks>
                /// For a search direction of up, the text up from the current
                /// cursor position should be searched, not the entire document.
                /// </remarks>
                public Direction SearchDirection
				{
					get
					{
						return this.directionSearch;
					}
					set
					{
						this.directionSearch = value;
						this.reSearchExp = null;
					}
				}

                #region Regex

                /// <summary>
                /// Gets a Regex object based off the current parameters
                /// to the SearchAndReplace dialog can be a precompiled
                /// object or not, this is up to the hosting program.
                /// This is a convience function, so the host program
                /// doesn't have to worry about interpreting.
                /// </summary>
                /// <remarks>
                /// The object is cached after the first find request. After
                /// a search dialog change event the cached object is
                /// replaced with a newly created object to match the
                /// search dialog's search paramaters.
                /// 
                /// Normally you would use this functions with some offset
                /// parameter like:
                /// 
                /// sarObject.GetSearchRegex().Match( strDocumentData, nSearchOffset );
                /// 
                /// To get your first match and:
                /// sarObject.GetSearchRegex().Match( strDocumentData, Match.Index )
                /// 
                /// For getting all subsequant matches. As this passes back the same
                /// object constantly it's the same as if you defined a variable.
                /// </remarks>
                public Regex GetSearchRegex()
				{
                    // Pull any pending dialog edits first; Form_Read clears the cached Regex, so
                    // this must run before the null check or a stale pattern built from old
                    // options would be returned.
                    Form_ReadUpdate();

                    // The Regex is built once and reused until Form_Read or an option setter
                    // clears it; every caller gets the same instance, so Match offsets can be
                    // chained across calls.
                    if ( this.reSearchExp == null )
					{
						string strExpression = String.Empty;

						// Options
						RegexOptions ropFlags = RegexOptions.Multiline
                                              | RegexOptions.Compiled;
																  
                        // meathod
						switch( this.meathodSearch )
						{
							case Meathod.Normal:
							{
								// 'whole word'
								if ( bWholeWordOnly )
								{
                                    // '\b' is not to be confused with '\x08'
                                    strExpression = @"\b" + Regex.Escape( this.strFindWhat ) + @"\b";
								}
								else
								{
									// Generate a valid expression
									strExpression = Regex.Escape( this.strFindWhat );
								}

								break;
							}
							case Meathod.WildCard:
							{
								// Convert widcard
								strExpression = Search.WildCardToRegexString( this.strFindWhat );

								break;
							}
							case Meathod.RegEx:
							{
								// The regular expression is provided
								Regex r = new Regex( LineBreak.ExpressionString.Replace( @"\", @"\\" ) );

								// In pattern mode the user's text is used as typed, except that
								// every line-break token of LineBreak.ExpressionString is swapped
								// for Environment.NewLine so a typed break token matches a real
								// line ending.
								strExpression = r.Replace( this.strFindWhat, Environment.NewLine );

								break;
							}
						}

						// case
						if ( ! bMatchCase )
						{
							// Case-insensitive matching is the default; only an explicit MatchCase
							// keeps the pattern case-sensitive.
							ropFlags|= RegexOptions.IgnoreCase;
						}


						// direction
						if ( this.directionSearch == Direction.Up )
						{
							// RightToLeft makes Match scan backwards from the start offset, so an
							// Up search returns the nearest match before the given position rather
							// than after it.
							ropFlags|= RegexOptions.RightToLeft;
						}
						
						// Check for a nasty error
						try
						{
							// RegexOptions.Compiled makes construction costly, which is why the
							// result is cached rather than rebuilt per match.
							this.reSearchExp = new Regex( strExpression, ropFlags );
						}
						catch( ArgumentException expInner )
						{
							// Convert argument to application exception 'cause this really
							// isn't the program's internal error
							throw new FindExpressionException( "There is an error in the find expression.", expInner );
						}
					}

					return this.reSearchExp;
				}
			#endregion

			#endregion

			#region Events

                /// <summary>
                /// Event occurs when user hit a search action button, either
                /// find, replace, or replace all. Creates a single instance
                /// of this event if none already exist.
                /// </summary>
                /// <remarks>
                /// Event occurs before checking for a form change, so if
                /// an application requires some insight into what may be
                /// changed in the dialog call GetSearchRegex() and it will
                /// synchronize the search dialog to the current search parameters.
                /// 
                /// This creates a single instance so one object can have several
                /// find actions (maybe in the event it needs a custom parser
                /// embedded within, or you have a form with additional options)
                /// 
                /// To prevent memory leaks on Close()
                /// call OnSearchAction with null in the delegate member.
                /// </remarks>
                public event SearchActionDelegate SearchAction
				{
					add
					{
						this.eventSearchAction+= value;
					}

					remove
					{
						this.eventSearchAction-= value;
					}
				}

                /// <summary>
                /// Raises the SearchAction event by taking
                /// the delegate information into account.
                /// </summary>
                protected virtual void OnSearchAction( SearchActionEventArgs saeaArguments )
				{
					if ( this.eventSearchAction != null )
					{
                        // Dialog edits are synced before handlers run, so the host sees current
                        // options when it reads properties or calls GetSearchRegex. Nothing is
                        // read when no handler is attached.
                        this.Form_ReadUpdate();

						this.eventSearchAction( this, saeaArguments );
					}
				}


				/// <summary>
				/// Event occurs when the dialog button is opened, before the OnSearchAction
                /// event is called.
                /// </summary>
                public event EventHandler DialogOpened
				{
					add
					{
						this.eventDialogOpened+= value;
					}

					remove
					{
						this.eventDialogOpened-= value;
					}
				}

                /// <summary>
                /// Raises the DialogOpened event by taking
                /// the delegate information into account.
                /// </summary>
                protected virtual void OnDialogOpened( EventArgs e )
				{
					if ( this.eventDialogOpened != null )
					{
						this.eventDialogOpened( this, e );
					}
				}


                /// <summary>
                /// Event occurs when the search dialog is closed by the user.
                /// </summary>
                public event EventHandler DialogClosed
				{
					add
					{
						this.eventDialogClosed+= value;
					}

					remove
					{
						this.eventDialogClosed-= value;
					}
				}

                /// <summary>
                /// Raises the DialogCloed event by taking
                /// the delegate information into account.
                /// </summary>
                protected virtual void OnDialogClosed( EventArgs e )
				{
					if ( this.eventDialogClosed != null )
					{
						this.eventDialogClosed( this, e );
					}
				}


				/// <summary>
				/// Handler for when the dialog receives the closing event.
				/// </summary>
				/// <param name="sender">Always the search and replace dialog.</param>
				/// <param name="e">Close action specifics.</param>
				private void srfCurrent_Closing( object sender, System.ComponentModel.CancelEventArgs e )
				{
					// Closing is never vetoed; the handler only uses this moment to copy the
					// dialog's values before the form goes away.
					e.Cancel = false;
					
					// Copy vars from the dialog
					this.Form_Read();
				}

				/// <summary>
				/// Handler for after the dialog closes, to set
				/// memory pointers back to null and fire an event.
				/// </summary>
				/// <param name="sender">Unused</param>
				/// <param name="e">Unused</param>
				private void srfCurrent_Closed( object sender, EventArgs e )
				{
					// Focus goes back to the owner so the editor regains input after the modeless
					// dialog closes.
					if ( this.srfCurrent != null && this.srfCurrent.Owner != null )
					{
						this.srfCurrent.Owner.Activate();
					}
					// Clearing the reference marks the dialog as not shown; IsDialogVisible and
					// Show rely on this, and the next Show builds a new form.
					this.srfCurrent = null;
		
                    // Create a closed event
                    this.OnDialogClosed( EventArgs.Empty );
				}

                /// <summary>
                /// Call this function to write to the form, if it exists.
                /// If it doesn't prepare it for update anyway (to be
                /// automatically called when you do Show()).
                /// </summary>
                private void Form_Write()
                {
                    if ( this.srfCurrent != null )
                    {
                        // Find what
                        this.nFormVersion         = this.srfCurrent.ChangeVersion;
                        // The MRU list is written before the current text so the current entry set
                        // afterwards is not overwritten by the MRU list's top entry.
                        this.srfCurrent.FindWhatMRU  = this.strFindWhatMRU;
                        this.srfCurrent.FindWhat  = this.strFindWhat;

                        // ReplaceWith
                        this.srfCurrent.ReplaceWithMRU = this.strReplaceWithMRU;
                        // Same order as FindWhat: MRU list first, then the current replacement
                        // text.
                        this.srfCurrent.ReplaceWith    = this.strReplaceWith;

                        // SearchScope
                        this.srfCurrent.SearchScope     = this.scopeSearch;

                        // WholeWordOnly
                        this.srfCurrent.WholeWordOnly   = this.bWholeWordOnly;

                        // MatchCase
                        this.srfCurrent.MatchCase       = this.bMatchCase;

                        // SearchMeathod
                        this.srfCurrent.SearchMeathod   = this.meathodSearch;

                        // SearchDirection
                        this.srfCurrent.SearchDirection = this.directionSearch;
                    }
                }

                /// <summary>
                /// Synchronizes the contents of the window form to our member
                /// variables if either have changed.
                /// </summary>
                private void Form_ReadUpdate()
                {
                    if ( this.FormHasChanged )
                    {
                        this.Form_Read();
                    }
                }

                /// <summary>
                /// Call this function to read data from the form, if it exists
                /// and update member variables.
                /// </summary>
                private void Form_Read()
                {
                    if ( this.srfCurrent != null )
                    {
                        // FindWhat
                        this.strFindWhat       = this.srfCurrent.FindWhat;
                        this.strFindWhatMRU    = this.srfCurrent.FindWhatMRU;

                        // ReplaceWith
                        this.strReplaceWith    = this.srfCurrent.ReplaceWith;
                        this.strReplaceWithMRU = this.srfCurrent.ReplaceWithMRU;

                        // SearchScope
                        this.scopeSearch = this.srfCurrent.SearchScope;

                        // WholeWordOnly
                        this.bWholeWordOnly = this.srfCurrent.WholeWordOnly;

                        // MatchCase
                        this.bMatchCase = this.srfCurrent.MatchCase;

                        // SearchMeathod
                        this.meathodSearch = this.srfCurrent.SearchMeathod;

                        // SearchDirection
                        this.directionSearch = this.srfCurrent.SearchDirection;

                        // Update
                        this.nFormVersion = this.srfCurrent.ChangeVersion;
                        // Dropping the cached Regex here means any option read from the dialog
                        // forces GetSearchRegex to rebuild on its next call. Setting the search
                        // option properties directly clears it as well.
                        this.reSearchExp = null;
                    }
                }

			#endregion

		#endregion
	}
}
