namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
	/// <summary>
	/// Verbs to execute with the server.
	/// </summary>
	public enum VerbActions
	{
		/// <summary>
		/// Passed to IOleObject::DoVerb to request default action.
		/// </summary>
		Primary = 0,

		/// <summary>
		/// OLEIVERB_SHOW executes IOleObject::DoVerb to show the object.
		/// </summary>
		Show = -1,

		/// <summary>
		/// OLEIVERB_OPEN passed to IOleObject::DoVerb to open the object.
		/// </summary>
		Open = -2,

		/// <summary>
		/// OLEIVERB_HIDE passed to IOleObject::DoVerb to hide the object.
		/// </summary>
		Hide = -3,

		/// <summary>
		/// OLEIVERB_UIACTIVATE passed to IOleObject::DoVerb to UI active the object.
		/// </summary>
		UIActivate = -4,

		/// <summary>
		/// OLEIVERB_INPLACEACTIVATE passed to IOleObject::DoVerb to in-place active the object.
		/// </summary>
		InPlaceActivate = -5,

		/// <summary>
		/// OLEIVERB_DISCARDUNDOSTATE passed to IOleObject::DoVerb to discard object's undo state.
		/// </summary>
		DiscardUndoState = -6
	}

	/// <summary>
	/// Content source types to display.
	/// </summary>
	public enum ContentDisplayType
	{
		/// <summary>
		/// Text content.
		/// </summary>
		Text,

		/// <summary>
		/// HTML content.
		/// </summary>
		HTML,

		/// <summary>
		/// XML content.
		/// </summary>
		XML
	}
}
