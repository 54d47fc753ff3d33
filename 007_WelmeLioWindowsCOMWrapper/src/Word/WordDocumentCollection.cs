/*
 * Wraps a Word Documents collection, where indexing by position or name, Add and Open go through
 * late-bound calls. Each call returns a WordDocument wrapper registered as a child, so disposing
 * the collection disposes all of them.
 */
using WelmeLio.Windows.COMWrapper.Shared;
using WelmeLio.Windows.COMWrapper.Word.Common;

namespace WelmeLio.Windows.COMWrapper.Word;

public class WordDocumentCollection : ComObject {
    public WordDocumentCollection(object com) : base(com) {
    }

    private Documents _wbs => (Documents)this.CObject;

    public int Count => this.Binder.Count;

    public WordDocument this[int index] => this.Wrap<WordDocument>(this.Binder[index]);

    public WordDocument this[string name] => this.Wrap<WordDocument>(this.Binder[name]);

    public WordDocument Add() {
        return this.Wrap<WordDocument>(this.Binder.Add());
    }

    public WordDocument Open(string path) {
        return this.Wrap<WordDocument>(this.Binder.Open(path));
    }
}
