using System;

namespace WelmeLio.Core.Text.Format.Markup.Elements;

// Base element of a parsed mark up
public class MarkUpElement
{
    // ##### INSTANCE MEMBERS #####

    private readonly StructureType _structTag;      // Type of element parsed
    private string _strName;                        // Name of element (valid for some elements)
    private string _strContent;                     // Content (valid for some elements)


    // ##### CONSTRUCTORS #####

    // Constructor
    protected MarkUpElement(StructureType structTag, string strName, string strContent)
    {
        _structTag = structTag;
        _strName = strName;
        _strContent = strContent;
    }


    // Constructor
    protected MarkUpElement(StructureType structTag, string strContent)
    {
        _structTag = structTag;
        _strName = null;
        _strContent = strContent;
    }
    

    // Copy constructor
    protected MarkUpElement(MarkUpElement elementCopy)
    {
        // Copies the type, name and content references into the new element.
        _structTag = elementCopy._structTag;
        _strName = elementCopy._strName;
        _strContent = elementCopy._strContent;
    }


    // ##### INSTANCE PROPERTIES #####

    // Get the type of the MarkUpElement
    public StructureType Structure => _structTag;


    // Get and set the name of the element (as applies)
    public string Name
    {
        get => _strName;
        set => _strName = value;
    }


    // Get and set the content (as applies)
    public string Content
    {
        get => _strContent;
        set => _strContent = value;
    }

    // Return the number of content characters
    public int ContentSize => string.IsNullOrEmpty(_strContent) ? 0 : _strContent.Length;
    
    
    // ##### INSTANCE METHODS #####

    // Check if there is element content available
    public bool HaveContent() => string.IsNullOrEmpty(_strContent) == false;
}
