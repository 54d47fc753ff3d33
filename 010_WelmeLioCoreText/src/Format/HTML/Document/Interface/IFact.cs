/*
 * Contract for a named, typed fact with a default, whose value is read and written per
 * identifiable object.
 */
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using System;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    public interface IFact
    {
        FactStore FactStore { get; set; }
        uint ID { get; }
        string Name { get; }
        Type TypeData { get; }
        object Default { get; }
        TRet GetValue<TRet>(IIdentifiable idObject);
        void SetValue<TVal>(IIdentifiable idObject, TVal value);
    }
}
