/*
 * Turns a job rule bound in the editor into a background brush that depends on the rule's job
 * class. Convert picks an application resource key for the class, looks it up in the running
 * application's resources, and falls back to a transparent brush. ConvertBack is not supported, so
 * bindings that use this converter must be one-way.
 */
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Rules;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DataStream.WPFGUI.EditorJobGroup.Converters;

[ValueConversion(typeof(JobRule_Base), typeof(Brush))]
public class DataJobClassToColorConverter : IValueConverter
{
    public object Convert(
        object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not a JobRule_Base, including null, leaves the key empty and so yields
        // Transparent.
        var jobRule = value as JobRule_Base;

        var key = string.Empty;

        Brush brRes = null!;

        if (jobRule is not null)
        {
            // Job classes without a case here also leave the key empty.
            switch (jobRule.JobClass)
            {
                case JobClass.SourceContainer:
                    key = "DataStream.Job.Brushes.SourceContainer.Background";
                    break;
                case JobClass.SourceFormat:
                    key = "DataStream.Job.Brushes.SourceFormat.Background";
                    break;
                case JobClass.CleanerReference:
                    key = "DataStream.Job.Brushes.CleanerReference.Background";
                    break;
                case JobClass.OutputContainer:
                    key = "DataStream.Job.Brushes.OutputContainer.Background";
                    break;
                case JobClass.OutputShaper:
                    key = "DataStream.Job.Brushes.OutputShaper.Background";
                    break;
                case JobClass.OutputFormat:
                    key = "DataStream.Job.Brushes.OutputFormat.Background";
                    break;
                case JobClass.OutputLogger:
                    key = "DataStream.Job.Brushes.OutputLogger.Background";
                    break;
            }
        }


        if (!string.IsNullOrEmpty(key))
        {
            // FindResource throws if no resource has this key. A resource that is not a Brush
            // becomes null through the cast and falls back to Transparent.
            brRes = Application.Current.FindResource(key) as Brush;
        }

        return
            brRes ?? Brushes.Transparent;
    }

    public object ConvertBack(
        object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
