using System;
using System.Linq;

namespace WelmeLio.Core.Text.Validation.Group
{
  public class AtLeastOneValidator
  {
    /// <summary>
    /// Passes when at least one test returns true. A null array passes, while an empty array fails.
    /// Every test is run.
    /// </summary>
    public static bool Validate(params Func<bool>[] arrayTest)
    {
      return (arrayTest == null || (arrayTest.Count(test => test()) > 0));
    }
  } // end class
} // end namespace
