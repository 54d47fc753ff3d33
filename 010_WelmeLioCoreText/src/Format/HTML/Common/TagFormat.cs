/*
 * Extension methods that sort an HTML TagID into formatting groups, each one a fixed set of tags
 * and a default answer for every other tag. The methods hold no state and don't call each other,
 * so callers combine their answers, and a tag can sit in several groups: script is embedded,
 * allowed empty, formatted and inline all at once. IsBlock and IsInline share no tag, so tags such
 * as tr, td, tbody or html return false from both.
 */
using System;
using WelmeLio.Core.WEB.Markup.HTML.Constant;





namespace WelmeLio.Core.WEB.Markup.HTML.Common;

// Reference:
// https://developer.mozilla.org/en-US/docs/Web/HTML/Element
// https://developer.mozilla.org/en-US/docs/Web/HTML/Inline_elements

public static class TagFormat
{
    #region Public Methods

    /// <summary>
    /// True only for script and style; every other tag gives false.
    /// </summary>
    public static Boolean IsEmbedded(this TagID tagID)
    {
        return ((tagID == TagID.script) ||
                (tagID == TagID.style));
    }

    /// <summary>
    /// False for the ten listed tags, which have no closing tag. Every other tag gives true,
    /// including embed and wbr, which IsInline lists. The @ prefix lets the C# keyword base serve
    /// as an enum member name.
    /// </summary>
    public static Boolean HasClose(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.area  => false,
                   TagID.@base => false,
                   TagID.br    => false,
                   TagID.col   => false,
                   TagID.hr    => false,
                   TagID.img   => false,
                   TagID.input => false,
                   TagID.link  => false,
                   TagID.meta  => false,
                   TagID.param => false,

                   _ => true
               };
    }

    /// <summary>
    /// True for six tags only: a, div, script, td, textarea and tr. All other tags give false, so
    /// an empty p or span is reported as not allowed.
    /// </summary>
    public static Boolean AllowEmpty(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.a        => true,
                   TagID.div      => true,
                   TagID.script   => true,
                   TagID.td       => true,
                   TagID.textarea => true,
                   TagID.tr       => true,

                   _ => false
               };
    }

    /// <summary>
    /// True only for code, pre, script and style; all other tags give false, including textarea.
    /// </summary>
    public static Boolean FormatedInnerText(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.code   => true,
                   TagID.pre    => true,
                   TagID.script => true,
                   TagID.style  => true,

                   _ => false
               };
    }

    /// <summary>
    /// True for sixteen tags: html, head and body, the list and definition items, option and
    /// optgroup, p, and the table section, row, cell and colgroup tags. td and tr are also in
    /// AllowEmpty.
    /// </summary>
    public static Boolean IsAutoClose(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.body     => true,
                   TagID.colgroup => true,
                   TagID.dd       => true,
                   TagID.dt       => true,
                   TagID.head     => true,
                   TagID.html     => true,
                   TagID.li       => true,
                   TagID.optgroup => true,
                   TagID.option   => true,
                   TagID.p        => true,
                   TagID.tbody    => true,
                   TagID.td       => true,
                   TagID.tfoot    => true,
                   TagID.th       => true,
                   TagID.thead    => true,
                   TagID.tr       => true,

                   _ => false,
               };
    }

    /// <summary>
    /// True for 35 tags, including the six headings h1 to h6. br and hr count as block here even
    /// though HasClose gives false for them, and pre is the only FormatedInnerText tag in this set.
    /// </summary>
    public static Boolean IsBlock(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.address    => true,
                   TagID.article    => true,
                   TagID.aside      => true,
                   TagID.blockquote => true,
                   TagID.br         => true,
                   TagID.dd         => true,
                   TagID.details    => true,
                   TagID.dialog     => true,
                   TagID.div        => true,
                   TagID.dl         => true,
                   TagID.dt         => true,
                   TagID.fieldset   => true,
                   TagID.figcaption => true,
                   TagID.figure     => true,
                   TagID.footer     => true,
                   TagID.form       => true,
                   TagID.h1         => true,
                   TagID.h2         => true,
                   TagID.h3         => true,
                   TagID.h4         => true,
                   TagID.h5         => true,
                   TagID.h6         => true,
                   TagID.header     => true,
                   TagID.hgroup     => true,
                   TagID.hr         => true,
                   TagID.li         => true,
                   TagID.main       => true,
                   TagID.nav        => true,
                   TagID.ol         => true,
                   TagID.p          => true,
                   TagID.pre        => true,
                   TagID.section    => true,
                   TagID.table      => true,
                   TagID.tfoot      => true,
                   TagID.ul         => true,

                   _ => false
               };
    }

    /// <summary>
    /// True for 57 tags, with script, textarea, img, input and base among them; the last three also
    /// give false from HasClose. object and base carry the @ prefix because they are C# keywords.
    /// </summary>
    public static Boolean IsInline(this TagID tagID)
    {
        return tagID switch
               {
                   TagID.a        => true,
                   TagID.abbr     => true,
                   TagID.acronym  => true,
                   TagID.audio    => true,
                   TagID.b        => true,
                   TagID.bdi      => true,
                   TagID.bdo      => true,
                   TagID.@base    => true,
                   TagID.big      => true,
                   TagID.button   => true,
                   TagID.canvas   => true,
                   TagID.cite     => true,
                   TagID.code     => true,
                   TagID.data     => true,
                   TagID.datalist => true,
                   TagID.del      => true,
                   TagID.dfn      => true,
                   TagID.em       => true,
                   TagID.embed    => true,
                   TagID.font     => true,
                   TagID.i        => true,
                   TagID.iframe   => true,
                   TagID.img      => true,
                   TagID.input    => true,
                   TagID.ins      => true,
                   TagID.kbd      => true,
                   TagID.label    => true,
                   TagID.legend   => true,
                   TagID.map      => true,
                   TagID.mark     => true,
                   TagID.meter    => true,
                   TagID.noscript => true,
                   TagID.@object  => true,
                   TagID.output   => true,
                   TagID.picture  => true,
                   TagID.progress => true,
                   TagID.q        => true,
                   TagID.ruby     => true,
                   TagID.s        => true,
                   TagID.samp     => true,
                   TagID.script   => true,
                   TagID.select   => true,
                   TagID.slot     => true,
                   TagID.small    => true,
                   TagID.span     => true,
                   TagID.strong   => true,
                   TagID.sub      => true,
                   TagID.sup      => true,
                   TagID.svg      => true,
                   TagID.template => true,
                   TagID.textarea => true,
                   TagID.time     => true,
                   TagID.tt       => true,
                   TagID.u        => true,
                   TagID.var      => true,
                   TagID.video    => true,
                   TagID.wbr      => true,

                   _ => false,
               };
    }

    #endregion
};
