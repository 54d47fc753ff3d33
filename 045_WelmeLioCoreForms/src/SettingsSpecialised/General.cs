/*
 * Extension helpers that store fonts, colours and most-recently-used file lists as small child
 * settings under a given name, and read them back with defaults. Fonts pass through CleanFontSize
 * on both write and read, and on read through CleanFontStyle so the requested style suits the
 * family found.
 */
using System;
using System.Drawing;
using WelmeLio.Core.Architecture.Settings;
using System.Collections.Generic;
using WelmeLio.Core.Forms.Collections;

namespace WelmeLio.Core.Forms.SettingsSpecialised
{
  public static class General
  {
    //Font
    public static void FontWrite(this Setting ssSettings, string strName, Font fontSource)
    {
      Setting ssFont;

      ssFont = ssSettings.AddPath(strName);

      ssFont["Name"] = fontSource.Name;
      // FamilyName, not Name, is what FontRead uses to rebuild the font.
      ssFont["FamilyName"] = fontSource.FontFamily.Name;
      ssFont["Size"] = CleanFontSize(fontSource.Size);
      ssFont["Style"] = fontSource.Style;
    }

    public static Font FontRead(this Setting ssSettings, string strName)
    {
      Font fontReturn = null;
      FontFamily fontFamily;

      Setting ssFont;

      ssFont = ssSettings.AddPath(strName);

      try
      {
        // FontFamily throws when the named family is not installed, so the generic monospace
        // family takes its place.
        fontFamily = new FontFamily(ssFont.GetValue<string>("FamilyName", "Arial"));
      }
      catch (Exception)
      {
        fontFamily = FontFamily.GenericMonospace;
      }

      if (fontFamily != null)
      {
        fontReturn = new Font(fontFamily, CleanFontSize(ssFont.GetValue<float>("Size", 9)), CleanFontStyle(fontFamily, ssFont.GetValue<FontStyle>("Style", FontStyle.Regular)));

        fontFamily.Dispose();
        fontFamily = null;
      }

      return fontReturn;
    }

    public static Font CreateFont(string[] astrFamilyNames, float fltSize, FontStyle fontStyle, FontFamily fontFamilyDefault)
    {
      Font fontReturn = null;

      // Tries the names in order and stops at the first one whose construction does not throw; an
      // empty array or all failures leaves fontFamilyDefault to be used.
      for (int i = 0; fontReturn == null && i < astrFamilyNames.Length; i++)
      {
        try
        {
          fontReturn = new Font(astrFamilyNames[i], fltSize, fontStyle);
        }
        catch (Exception)
        {
          fontReturn = null;
        }
      }

      fontReturn = fontReturn ?? new Font(fontFamilyDefault, fltSize, fontStyle);

      return fontReturn;
    }

    //Color
    public static void ColorWrite(this Setting ssSettings, string strName, Color colSource)
    {
      Setting ssColor;

      ssColor = ssSettings.AddPath(strName);

      ssColor["A"] = colSource.A;
      ssColor["R"] = colSource.R;
      ssColor["G"] = colSource.G;
      ssColor["B"] = colSource.B;
    }

    public static Color ColorRead(this Setting ssSettings, string strName, Color colDefault)
    {
      Color colReturn;

      Setting ssColor;

      ssColor = ssSettings.AddPath(strName);

      // Each channel falls back on its own, so a stored colour missing only "A" keeps its R, G and
      // B and takes the default's alpha.
      colReturn = Color.FromArgb(ssColor.GetValue<byte>("A", colDefault.A),
                                 ssColor.GetValue<byte>("R", colDefault.R),
                                 ssColor.GetValue<byte>("G", colDefault.G),
                                 ssColor.GetValue<byte>("B", colDefault.B));

      return colReturn;
    }

    public static void MRUFileListRead(this Setting ssSettings, string strName, MRUFileList mflTarget)
    {
      Setting ssMRU;

      ssMRU = ssSettings.AddPath(strName);

      // The list is cleared first, so it ends up holding only the stored entries.
      mflTarget.Clear();

      foreach (KeyValuePair<string, Setting> kvpKeyValue in ssMRU.Children)
      {
        mflTarget.AddEntry((string)kvpKeyValue.Value.Value);
      }
    }

    public static void MRUFileListWrite(this Setting ssSettings, string strName, MRUFileList mflSource)
    {
      int iLoop;
      Setting ssMRU;

      iLoop = mflSource.Count - 1;

      ssMRU = ssSettings.AddPath(strName);

      ssMRU.Children.Clear();

      // Entries are written from the last index down to zero under keys "MRU0" to "MRU{Count-1}";
      // with three entries it writes MRU2, MRU1, then MRU0.
      for (; iLoop >= 0; --iLoop)
      {
        ssMRU[string.Format("MRU{0}", iLoop)] = mflSource[iLoop];
      }
    }

    public static float CleanFontSize(float fltRequired)
    {
      // Sizes above 72 are replaced by 10, so 96 becomes 10 while 72 stays 72.
      if (fltRequired > 72)
      {
        return 10;
      }

      return fltRequired;
    }

    public static FontStyle CleanFontStyle(FontFamily fontFamily, FontStyle fsRequired)
    {
      // Starts from the requested style and clears each bit the family reports as unavailable, so
      // Bold|Italic on a family without italic becomes Bold.
      FontStyle fsReturn = fsRequired;

      if (!fontFamily.IsStyleAvailable(FontStyle.Regular))
      {
        fsReturn &= ~FontStyle.Regular;
      }

      if (!fontFamily.IsStyleAvailable(FontStyle.Bold))
      {
        fsReturn &= ~FontStyle.Bold;
      }

      if (!fontFamily.IsStyleAvailable(FontStyle.Italic))
      {
        fsReturn &= ~FontStyle.Italic;
      }

      if (!fontFamily.IsStyleAvailable(FontStyle.Strikeout))
      {
        fsReturn &= ~FontStyle.Strikeout;
      }

      if (!fontFamily.IsStyleAvailable(FontStyle.Underline))
      {
        fsReturn &= ~FontStyle.Underline;
      }

      return fsReturn;
    }
  }
}
