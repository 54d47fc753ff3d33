using WelmeLio.ApplicationCore.Boot.Interfaces;
using System.Windows;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    /// <summary>
    /// Service to handle changes in Visual Element requirements.
    /// </summary>
    public interface IAppVisualService : IService
    {
        /// <summary>
        /// Applies the current theme to the application
        /// when it changes.
        /// </summary>
        void ApplyCurrentTheme();
    }
}
