using System;
using System.Linq;

namespace WelmeLio.Core.Text.Validation.Group
{
  public class IfOneThenAllValidator
  {
    /// <summary>
    /// Passes when none of the tests are true, or when all of them are. For example, two true out
    /// of three fails. A null array passes.
    /// </summary>
    public static bool Validate(params Func<bool>[] arrayTest)
    {
      if (arrayTest == null)
      {
        return (true);
      }

      int iTrue = arrayTest.Count(test => test());
      return (iTrue == 0 || iTrue == arrayTest.Length);
    }
  } // end class
} // end namespace
