using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.EntityRelationship.Collections;
using WelmeLio.Core.Architecture.EntityRelationship.Extensions;
using WelmeLio.Core.Architecture.EntityRelationship.Impl;
using WelmeLio.Core.Architecture.EntityRelationship.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship.Observables;
using WelmeLio.Core.Text.Base;

namespace WelmeLio.ApplicationCore.WPF.Instance
{
    public class RemoteCommand
    {
        public string Verb { get; set; }
        public string[] Arguments { get; set; }
    }
}
