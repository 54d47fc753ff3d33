using System;

namespace WelmeLio.Core.WEB.Location
{
	/// <summary>
	/// A web address split into schema, host, path and the rest. An address that starts with "//"
	/// is open: it has a host but takes its schema from the page that holds it.
	/// </summary>
	public class Url
	{
		private readonly string	_strSchema;
		private readonly string	_strHost;
		private readonly string	_strPath;
		private readonly string	_strRest;
		private readonly bool	_bOpen;
		private readonly string	_strDefaultSchema;

		public Url( string strURL ) : this( strURL, null ) { }

		/// <summary>
		/// strDefaultSchema is used for an open address, and for a bare host name that starts with
		/// "www.", when the text has no schema of its own.
		/// </summary>
		public Url( string strURL, string strDefaultSchema ) {
			string strText = ( strURL ?? string.Empty ).Trim();
			_strDefaultSchema = strDefaultSchema;

			int intColon = strText.IndexOf( ':' );
			if ( intColon > 0 && IsSchema( strText.Substring( 0, intColon ) ) ) {
				_strSchema = strText.Substring( 0, intColon ).ToLowerInvariant();
				strText = strText.Substring( intColon + 1 );
			}

			if ( strText.StartsWith( "//" ) ) {
				_bOpen = _strSchema == null;
				strText = strText.Substring( 2 );
				int intEnd = strText.IndexOfAny( new[] { '/', '?', '#' } );
				_strHost = intEnd < 0 ? strText : strText.Substring( 0, intEnd );
				strText = intEnd < 0 ? string.Empty : strText.Substring( intEnd );
			} else if ( _strSchema == null && strDefaultSchema != null && strText.StartsWith( "www.", StringComparison.OrdinalIgnoreCase ) ) {
				_strSchema = strDefaultSchema.ToLowerInvariant();
				int intEnd = strText.IndexOfAny( new[] { '/', '?', '#' } );
				_strHost = intEnd < 0 ? strText : strText.Substring( 0, intEnd );
				strText = intEnd < 0 ? string.Empty : strText.Substring( intEnd );
			}

			int intRest = strText.IndexOfAny( new[] { '?', '#' } );
			_strPath = intRest < 0 ? strText : strText.Substring( 0, intRest );
			_strRest = intRest < 0 ? string.Empty : strText.Substring( intRest );
		}

		public string Schema => _strSchema ?? ( _bOpen ? _strDefaultSchema : null );

		public bool IsAbsolute() {
			return IsAbsolute( false );
		}

		/// <summary>
		/// An address with a schema is absolute; an open one counts only when bUseHostSchemaIfOpen
		/// is set.
		/// </summary>
		public bool IsAbsolute( bool bUseHostSchemaIfOpen ) {
			if ( _strSchema != null )
				return true;

			return _bOpen && bUseHostSchemaIfOpen;
		}

		/// <summary>
		/// Schema, host and the folder part of the path, without the last name and its slash.
		/// </summary>
		public string SchemaAndPath() {
			string strPath = _strPath;
			int intLast = strPath.LastIndexOf( '/' );
			strPath = intLast < 0 ? string.Empty : strPath.Substring( 0, intLast );

			return Compose( strPath, string.Empty );
		}

		public override string ToString() {
			return Compose( _strPath, _strRest );
		}

		public static Url Combine( Url urlHost, Url urlResource ) {
			return Combine( urlHost, urlResource, false );
		}

		/// <summary>
		/// Resolves urlResource against urlHost. An open resource takes the host's schema.
		/// </summary>
		public static Url Combine( Url urlHost, Url urlResource, bool bUseHostSchemaIfOpen ) {
			if ( urlResource.IsAbsolute( false ) )
				return urlResource;

			if ( urlResource._bOpen )
				return new Url( urlHost.Schema + "://" + urlResource._strHost + urlResource._strPath + urlResource._strRest );

			Uri uriCombined;
			if ( Uri.TryCreate( new Uri( urlHost.ToString() ), urlResource.ToString(), out uriCombined ) )
				return new Url( uriCombined.ToString() );

			return urlResource;
		}

		private string Compose( string strPath, string strRest ) {
			string strSchema = Schema;
			string strStart = string.Empty;

			if ( strSchema != null )
				strStart = strSchema + ":";

			if ( _strHost != null )
				strStart += "//" + _strHost;

			return strStart + strPath + strRest;
		}

		private static bool IsSchema( string strSchema ) {
			// A single letter is a drive ("c:"), not a schema.
			if ( strSchema.Length < 2 || !char.IsLetter( strSchema[0] ) )
				return false;

			foreach ( char cTest in strSchema )
				if ( !char.IsLetterOrDigit( cTest ) && cTest != '+' && cTest != '-' && cTest != '.' )
					return false;

			return true;
		}
	}
}
