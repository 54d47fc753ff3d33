/*
 * Gives each known element name a fixed integer code, so a parsed tag can be stored and compared
 * as a TagID value rather than as a string. ElementIdentifier, for example, matches an element
 * only when the element's NameID equals the TagID it was built with. Member names are the tag
 * names themselves, mostly in lower case. SVG element names such as circle, g, path and svg share
 * the same numbering as HTML tags. The first two codes stand for no tag and an unrecognised tag.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Constant
{
    /// <summary>
    /// Values are given explicitly, so reordering members never changes a number; a new tag needs
    /// an unused number, and 142 is the highest so far.
    /// </summary>
    public enum TagID
    {
        /// <summary>
        /// Zero is default(TagID), so a field, an array slot or an ElementIdentifier built from
        /// default(TagID) reads as None until a real tag is assigned.
        /// </summary>
        None                          =  0,
        /// <summary>
        /// Unknown has a value separate from None, so the two compare unequal, and an
        /// ElementIdentifier built with one never matches an element carrying the other.
        /// </summary>
        Unknown                       =  1,
        @base                         =  2,
        @object                       =  3,
        a                             =  4,
        abbr                          =  5,
        acronym                       =  6,
        address                       =  7,
        applet                        =  8,
        area                          =  9,
        article                       = 10,
        aside                         = 11,
        audio                         = 12,
        b                             = 13,
        basefont                      = 14,
        bdi                           = 15,
        bdo                           = 16,
        big                           = 17,
        blockquote                    = 18,
        body                          = 19,
        br                            = 20,
        button                        = 21,
        canvas                        = 22,
        caption                       = 23,
        center                        = 24,
        circle                        = 25,
        cite                          = 26,
        code                          = 27,
        col                           = 28,
        colgroup                      = 29,
        command                       = 30,
        datalist                      = 31,
        dd                            = 32,
        del                           = 33,
        details                       = 34,
        dfn                           = 35,
        dialog                        = 36,
        dir                           = 37,
        div                           = 38,
        dl                            = 39,
        document                      = 40,
        dt                            = 41,
        em                            = 42,
        /// <summary>
        /// h1 to h6 take the consecutive values 53 to 58, so a heading level equals the value minus
        /// 52; for h3 that is 55 - 52 = 3. Putting any member between them would stop that
        /// arithmetic from holding.
        /// </summary>
        embed                         = 43,
        fieldset                      = 44,
        figcaption                    = 45,
        figure                        = 46,
        font                          = 47,
        footer                        = 48,
        form                          = 49,
        frame                         = 50,
        frameset                      = 51,
        g                             = 52,
        h1                            = 53,
        h2                            = 54,
        h3                            = 55,
        h4                            = 56,
        h5                            = 57,
        h6                            = 58,
        head                          = 59,
        header                        = 60,
        hgroup                        = 61,
        hr                            = 62,
        html                          = 63,
        i                             = 64,
        iframe                        = 65,
        img                           = 66,
        input                         = 67,
        ins                           = 68,
        kbd                           = 69,
        keygen                        = 70,
        label                         = 71,
        legend                        = 72,
        li                            = 73,
        /// <summary>
        /// This member keeps its camel case, so ToString gives linearGradient, and an all
        /// lower-case tag name would not equal this member name under an ordinal comparison.
        /// </summary>
        linearGradient                = 74,
        link                          = 75,
        main                          = 76,
        map                           = 77,
        mark                          = 78,
        menu                          = 79,
        meta                          = 80,
        meter                         = 81,
        nav                           = 82,
        nobr                          = 83,
        noframes                      = 84,
        noscript                      = 85,
        ol                            = 86,
        optgroup                      = 87,
        option                        = 88,
        /// <summary>
        /// rect at 98 comes before rb, so the list is not strictly alphabetical; look members up by
        /// name rather than assuming that value order follows spelling.
        /// </summary>
        output                        = 89,
        p                             = 90,
        param                         = 91,
        path                          = 92,
        picture                       = 93,
        polygon                       = 94,
        pre                           = 95,
        progress                      = 96,
        q                             = 97,
        rect                          = 98,
        rb                            = 99,
        rp                            = 100,
        rt                            = 101,
        rtc                           = 102,
        ruby                          = 103,
        s                             = 104,
        samp                          = 105,
        script                        = 106,
        section                       = 107,
        select                        = 108,
        small                         = 109,
        source                        = 110,
        span                          = 111,
        stop                          = 112,
        strike                        = 113,
        strong                        = 114,
        style                         = 115,
        sub                           = 116,
        summary                       = 117,
        sup                           = 118,
        svg                           = 119,
        symbol                        = 120,
        table                         = 121,
        tbody                         = 122,
        td                            = 123,
        text                          = 124,
        textarea                      = 125,
        tfoot                         = 126,
        th                            = 127,
        thead                         = 128,
        time                          = 129,
        title                         = 130,
        tr                            = 131,
        track                         = 132,
        tt                            = 133,
        u                             = 134,
        ul                            = 135,
        use                           = 136,
        @var                          = 137,
        video                         = 138,
        wbr                           = 139,
        /// <summary>
        /// data, slot and template come after wbr, out of alphabetical order, and take 140 to 142
        /// so that every member above keeps its number; the next new tag would take 143.
        /// </summary>
        data                          = 140,
        slot                          = 141,
        template                      = 142,
    }
}
