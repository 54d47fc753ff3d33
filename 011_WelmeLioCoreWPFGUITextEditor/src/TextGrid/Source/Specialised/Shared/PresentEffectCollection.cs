/*
 * Holds an ordered list of cell effects, and Apply runs each on a presenter in insertion order.
 * Instances can only be created inside the assembly.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using System.Collections.Generic;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared
{
    public class PresentEffectCollection
    {
        private readonly List<ICellPresentEffect> _listEffects = new List<ICellPresentEffect>();

        internal PresentEffectCollection()
        {
        }

        public int Count => _listEffects.Count;

        public void Add(ICellPresentEffect presentEffect)
        {
            // Duplicates are detected through List.Contains, so an equal effect added twice is
            // kept once.
            if (_listEffects.Contains(presentEffect)) return;
            _listEffects.Add(presentEffect);
        }
        /// <summary>
        /// The add is skipped if any stored effect is of type T or derives from it.
        /// </summary>
        public void AddIfAbsent<T>(T presentEffect) where T : ICellPresentEffect
        {
            for (int i = 0; i < _listEffects.Count; i++)
                if (_listEffects[i] is T) return;
            _listEffects.Add(presentEffect);
        }
        public void Remove(ICellPresentEffect presentEffect)
        {
            _listEffects.Remove(presentEffect);
        }
        /// <summary>
        /// i advances only when nothing is removed, so adjacent matches are not skipped: [A, T, T,
        /// B] ends as [A, B].
        /// </summary>
        public void Remove<T>() where T : ICellPresentEffect
        {
            int i = 0;
            while (i < _listEffects.Count)
            {
                if (_listEffects[i] is T)
                    _listEffects.RemoveAt(i);
                else
                    i++;
            }
        }
        public void Clear()
        {
            _listEffects.Clear();
        }
        internal void Apply(ICellPresenter cellPresenter)
        {
            if (_listEffects.Count == 0)
                return;
            _listEffects.ForEach(x => x.Apply(cellPresenter));
        }
    }
}
