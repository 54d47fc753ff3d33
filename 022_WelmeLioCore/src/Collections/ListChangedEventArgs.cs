/*
 * Carries a list change kind and the position it affects; the one-argument constructor chains to
 * the other with -1 as the index.
 */
using System;

namespace WelmeLio.Core.Collections
{
public class ListChangedEventArgs<T>
{
    private ListChangeType m_ctChange;
    private int m_nIndex;

    public ListChangedEventArgs(ListChangeType ctChange)
        : this(ctChange, -1) {}
    public ListChangedEventArgs(ListChangeType ctChange, int nIndex)
    {
        m_ctChange = ctChange;
        m_nIndex = nIndex;
    }

    public ListChangeType Change
    {
        get { return m_ctChange; }
    }
    public int Index
    {
        get { return m_nIndex; }
    }
}
}
