/*
 * Turns a bound collection of data profiles into the items of a copy menu. The menu has four fixed
 * HTML and Markdown copy commands, then one entry per profile. Any other value yields null, so the
 * binding gets no item list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DataApp.Shared.Engine.FormatList;
using DataCompare.WPFGUI.Commands;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Binds an observable dynamic list of profiles
    /// </summary>
    public class DynamicMenuCopyConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is BoundCollection<DataProfile> fillProfiles)) return null;

            // Capacity 16 is only an initial size; the list grows if there are more profiles.
            var lstResult = new List<System.Windows.Controls.Control>(16);
            lstResult.Add(new MenuItem
            {
                Header = "Selection as HTML",
                Command = GridViewCommands.CopyHTML
            });
            lstResult.Add(new MenuItem
            {
                Header = "Selection as Markdown",
                Command = GridViewCommands.CopyMarkdown
            });
            lstResult.Add(new MenuItem
            {
                Header = "Document as HTML",
                Command = GridViewCommands.CopyHTMLAll
            });

            lstResult.Add(new MenuItem
            {
                Header = "Document as Markdown",
                Command = GridViewCommands.CopyMarkdownAll
            });

            // The separator is added only when at least one profile follows, so an empty
            // collection gives exactly the four fixed items.
            if (fillProfiles.Count > 0)
            {
                lstResult.Add(new Separator());
            }

            foreach (var profile in fillProfiles)
            {
                // Every profile item shares the CopyOther command and passes its own profile as
                // CommandParameter so the command knows which format to use. Its caption comes
                // from DisplayNameClipboard.
                var item = new MenuItem
                {
                    Header = profile.DisplayNameClipboard,
                    Command = DirectCommands.CopyOther,
                    CommandParameter = profile
                };
                lstResult.Add(item);
            }

            return lstResult;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
