/*
 * Wraps a bool that converts implicitly to and from bool and exposes its negation through Invert;
 * for example, true gives Invert false.
 */
namespace WelmeLio.Core.MVVM.Helper {
    public struct InvertableBool {
        private readonly bool value;
        public InvertableBool(bool b) { value = b; }
        public static implicit operator InvertableBool(bool b) { return new InvertableBool(b); }
        public static implicit operator bool(InvertableBool b) { return b.value; }
        public bool Value { get { return value; } }
        public bool Invert { get { return !value; } }
    }
}
