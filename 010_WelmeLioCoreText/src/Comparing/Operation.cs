/*
 * Edit kinds in a text difference: delete, insert or equal.
 */
namespace WelmeLio.Core.Text.Comparing
{
    public enum Operation { DELETE, INSERT, EQUAL }
}
