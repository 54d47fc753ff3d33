/*
 * Checks that deleting an editor added to a FileEditorCollection by path removes it from the
 * collection, leaving it empty.
 */
using WelmeLio.Core.IO.Editor;
using Xunit;

namespace WebIO.Tests
{
    public class FileEditorCollectionTests
    {
        [Fact]
        public void DeleteRemovesAnEditorAddedByPath()
        {
            var editors = new FileEditorCollection();
            FileEditor editor = editors.Add("/usr/bin/editor");

            editor.Delete();

            Assert.Equal(0, editors.Count);
        }
    }
}
