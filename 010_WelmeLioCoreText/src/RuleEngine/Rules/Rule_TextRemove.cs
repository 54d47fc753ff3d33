/*
 * Stores the settings for removing text, an anchor plus an offset and a length, and creates the
 * matching processor. Each setter raises NotifyRuleChanged only when the value actually changes.
 */
using System;
using System.Runtime.Serialization;

using WelmeLio.Core.Serialization;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
	public class Rule_TextRemove : Rule_Base
	{
    #region Member Variables
    
    private int _nOffset;
    private int _nLength;

    /// <summary>
    /// Defaults are RemoveFromFront, with offset and length both zero.
    /// </summary>
    private TextAnchor _taApplyTo = TextAnchor.RemoveFromFront;  

    #endregion

    #region Constructors
    public Rule_TextRemove()
		{
		}

    #endregion
    #region Properties
    /// <summary>
    /// The display name is fixed text and is excluded from data-contract serialization.
    /// </summary>
    [IgnoreDataMember]

    public override string TypeName
		{
			get{return "Remove Text";}
		}

    public TextAnchor ApplyTo
    {
      get
      {
        return _taApplyTo;
      }
      set
      {
        // Assigning the value already held raises no change notification.
        if(!_taApplyTo.Equals(value))
        {
          _taApplyTo = value; 
          NotifyRuleChanged();
        }
      }
    }

    public int Offset
    {
      get
      {
        return _nOffset;
      }
      set
      {
        if(!_nOffset.Equals(value))
        {
          _nOffset = value; 
          NotifyRuleChanged();
        }
      }
    }

    public int Length
    {
      get
      {
        return _nLength;
      }
      set
      {
        if(!_nLength.Equals(value))
        {
          _nLength = value; 
          NotifyRuleChanged();
        }

      }
    }


    #endregion

    #region Methods

    protected override Processor_Base CreateProcessor()
    {
      return new Processor_TextRemove(this);
    }

    #endregion
  }
}
