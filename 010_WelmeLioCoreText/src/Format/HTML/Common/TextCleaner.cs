/*
 * Cleans a text string in up to three steps that CleanText runs in a fixed order: decode character
 * references with its own HTMLTextDecoder, trim both ends, then replace each whitespace run with
 * one space. Properties switch each step on or off; decoding and trimming start on, and collapsing
 * starts off.
 */
using System;
using System.Text.RegularExpressions;





namespace WelmeLio.Core.WEB.Markup.HTML.Common;

public class TextCleaner
{
    #region Private Fields and Properties

    private Boolean            _bPreserveNewLines;
    private Boolean            _bDecodeInput      = true;
    private Boolean            _bRemoveSpaceEnds  = true;
    private Regex              _reWhiteSpace;
    private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

    #endregion
    #region Public Properties

    public Boolean DecodeInput
    {
        get => _bDecodeInput;
        set => _bDecodeInput = value;
    }

    public Boolean RemoveSpaceEnds
    {
        get => _bRemoveSpaceEnds;
        set => _bRemoveSpaceEnds = value;
    }

    public Boolean PreserveNewLines
    {
        get => _bPreserveNewLines;
        set => _bPreserveNewLines = value;
    }

    /// <summary>
    /// The regex is built when collapsing is switched on, using PreserveNewLines at that moment, so
    /// PreserveNewLines must be set first. A later change has no effect until collapsing is
    /// switched off and on again. With newlines kept, "a \t b\nc" becomes "a b\nc".
    /// </summary>
    public Boolean CollapseSpaceCenter
    {
        get => _reWhiteSpace != null;
        set
        {
            if (value == true)
            {
                if (_reWhiteSpace == null)
                {
                    _reWhiteSpace = _bPreserveNewLines == true
                                        ? new Regex(@"[^\S\n]+", RegexOptions.Compiled | RegexOptions.IgnoreCase)
                                        : new Regex(@"\s+",      RegexOptions.Compiled | RegexOptions.IgnoreCase);
                }
            }
            else _reWhiteSpace = null;
        }
    }

    #endregion
    #region Public Methods

    public TextCleaner() { }

    /// <summary>
    /// Example with collapsing on: " &amp;#32;a  b " decodes to "  a  b ", trims to "a  b" and
    /// collapses to "a b".
    /// </summary>
    public String CleanText(String strText)
    {
        // Precondition
        if (String.IsNullOrEmpty(strText))
            return String.Empty;

        String strCleaned = strText;

        if (_bDecodeInput == true)
            strCleaned = _textDecoder.Decode(strText);

        if (_bRemoveSpaceEnds == true)
            strCleaned = strCleaned.Trim();

        if (_reWhiteSpace != null)
            strCleaned = _reWhiteSpace.Replace(strCleaned, " ");

        return strCleaned;
    }

    #endregion
};
