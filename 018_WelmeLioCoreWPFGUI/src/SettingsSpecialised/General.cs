/*
 * Extension methods on Setting that store and restore fonts, colours and most-recently-used file
 * lists, each under a child node reached with AddPath(strName). Writers put one value per named
 * key (FamilyName, Size, Style, Weight; A, R, G, B; or prefixed indexed file names), and readers
 * pull the same keys back with GetValue defaults, so a reader only finds what the matching writer
 * stored under the same name. Font sizes pass through CleanFontSize on both write and read, and
 * style and weight names are matched against the family's typefaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
namespace WelmeLio.Core.WPFGUI.SettingsSpecialised
{
    /// <summary>
    /// Handles the settings for common GUI object types
    /// </summary>
    public static class General
    {

        /// <summary>
        /// Provides the settings written for the specified Font Family
        /// </summary>
        /// <param name="ssSettings">Source collection</param>
        /// <param name="strName">Key to access</param>
        /// <param name="fontSource">The specific font</param>
        public static void FontWrite( this Setting ssSettings,
                                      string strName,
                                      FontInfo fontSource )
        {
            Setting ssLocalise = ssSettings.AddPath( strName );
            ssLocalise[ "FamilyName"     ] = fontSource.Family.Source;
            // Size is clamped before storing. Style and Weight are stored as their ToString names,
            // which FindFontStyle and FindFontWeight later compare against.
            ssLocalise[ "Size"           ] = CleanFontSize( fontSource.Size );
            ssLocalise[ "Style"          ] = fontSource.Style.ToString();
            ssLocalise[ "Weight"         ] = fontSource.Weight.ToString();
        }

        public static FontInfo FontRead( this Setting       ssSettings,
                                         string             strName,
                                         string             defaultFamily = "Calibri" )
        {
            FontFamily fmlFamily;

            Setting ssLocalise = ssSettings.AddPath( strName );
            try
            {
                // With no stored FamilyName, defaultFamily is used; if the FontFamily constructor
                // throws for the stored name, the catch falls back to the system message font.
                fmlFamily       = new FontFamily( ssLocalise.GetValue( "FamilyName", defaultFamily ) );
            }
            catch ( Exception )
            {
                fmlFamily       = SystemFonts.MessageFontFamily;
            }

            // Stretch is not stored, so it is always Normal on read. Style and weight are looked
            // up in the resolved family, so a name its typefaces don't carry gives that type's
            // default value.
            return new FontInfo
            (
                fmlFamily,
                CleanFontSize( ssLocalise.GetValue( "Size", 11d ) ),
                FindFontStyle ( fmlFamily, ssLocalise.GetValue( "Style",  FontStyles .Normal.ToString() ) ),
                FontStretches . Normal                           ,
                FindFontWeight( fmlFamily, ssLocalise.GetValue( "Weight", FontWeights.Normal.ToString() ) )
            );
        }

        public static void ColorWrite( this Setting    ssSettings,
                                       string          strName,
                                       Color           colSource )
        {
            Setting ssLocalise = ssSettings.AddPath( strName );
            ssLocalise[ "A"              ] = colSource.A;
            ssLocalise[ "R"              ] = colSource.R;
            ssLocalise[ "G"              ] = colSource.G;
            ssLocalise[ "B"              ] = colSource.B;
        }

        public static Color ColorRead( this Setting    ssSettings,
                                       string          strName,
                                       Color           colDefault )
        {
            Setting ssLocalise = ssSettings.AddPath( strName );          
            // Each channel falls back on its own, so a node holding only A and R takes G and B
            // from colDefault.
            return Color.FromArgb( ssLocalise.GetValue( "A", colDefault.A ),
                                   ssLocalise.GetValue( "R", colDefault.R ),
                                   ssLocalise.GetValue( "G", colDefault.G ),
                                   ssLocalise.GetValue( "B", colDefault.B ) );
        }

        public static void FileListRead( this Setting                    ssSettings,
                                         string                          strName,
                                         MRUFileCollection               mflTarget )
        {
            // The target is emptied first, so afterwards it holds just the stored entries, in the
            // order FileListIterate yields them.
            mflTarget.Clear();
            foreach ( MRUEntry mfeItem in FileListIterate( ssSettings, strName ) )
            {
                mflTarget.AddEntry( mfeItem );
            }
        }

        public static IEnumerable<MRUEntry> FileListIterate( this Setting ssSettings, string strName )
        {
            Setting ssLocalise = ssSettings.AddPath( strName );
            // Entries come back in Children order, and key names play no part; children whose
            // value is not a string, or is empty, are skipped.
            foreach ( KeyValuePair<string, Setting> kvpItem in ssLocalise.Children )
            {
                if ( kvpItem.Value.Value is string strItem && !string.IsNullOrEmpty( strItem ) )
                {
                    yield return new MRUEntry( strItem );
                }
            }
        }

        public static void FileListWrite( this Setting                    ssSettings,
                                          string                          strName,
                                          string                          entryPrefix,
                                          MRUFileCollection               mflSource )
        {
            Setting ssLocalise;
            int     sIndex = mflSource.Count - 1;
            ssLocalise = ssSettings.AddPath( strName );
            // Clearing drops entries left over from a longer earlier list. The loop runs from the
            // last index down: with Count 3 it writes prefix2, prefix1, then prefix0, each holding
            // that entry's FileName.
            ssLocalise.Children.Clear();
            for ( ; sIndex >= 0; sIndex-- )
            {
                ssLocalise[ string.Format( "{0}{1}", entryPrefix, sIndex ) ] = mflSource[ sIndex ].FileName;
            }
        }

        public static void FileListWrite( this Setting                    ssSettings,
                                          string                          strName,
                                          string                          entryPrefix,
                                          IEnumerable<MRUEntry>           mflSource )
        {
            Setting ssLocalise;
            int     sIndex = 0;
            ssLocalise = ssSettings.AddPath( strName );
            // Clearing first removes entries left from an earlier write.
            ssLocalise.Children.Clear();
            foreach ( MRUEntry mreItem in mflSource )
            {
                ssLocalise[ string.Format( "{0}{1}", entryPrefix, sIndex ) ] = mreItem.FileName;
                sIndex--;
            }
        }


        public static double CleanFontSize( double fltRequired )
        {
            // Any size below 1 or above 72 becomes 9: 0.5 and 100 both give 9, while 12 stays 12.
            return ( fltRequired <  1  ) ? 9
                 : ( fltRequired > 72  ) ? 9
                 : fltRequired;
        }

        public static FontStyle FindFontStyle( FontFamily fontFamily, string fontStyleName )
        {
            // The match is exact and case-sensitive against each typeface's style name; with no
            // match, FirstOrDefault gives default(FontStyle).
            return fontFamily.FamilyTypefaces
                   .Where   (      face => string.Equals( fontStyleName, face.Style.ToString() ) )
                   .Select  ( face => face.Style )
                   .FirstOrDefault();
        }

        public static FontWeight FindFontWeight( FontFamily fontFamily, string fontWeightName )
        {
            // Same lookup as FindFontStyle, on each typeface's weight name.
            return fontFamily.FamilyTypefaces
                   .Where   (      face => string.Equals( fontWeightName, face.Weight.ToString() ) )
                   .Select  ( face => face.Weight )
                   .FirstOrDefault();
        }

    }
}
