using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace DataApp.Shared.Engine.Actions.Preview
{
    public class LoadSourceTextParams
    {
        public ISourceDescriptorText Source { get; set; }

        public int LineCount { get; set; }
    }

    public class LoadSourceTextResult
    {
        public string Result { get; set; }
    }

    /// <summary>
    /// Reads the first LineCount lines of a source as text.
    /// </summary>
    public class LoadSourceTextAction : IAsynAction<LoadSourceTextParams, LoadSourceTextResult>
    {
        public void Initialise(Monitor<LoadSourceTextParams, LoadSourceTextResult> monitor)
        {
            monitor.SetMessageTemplate("Loading source text");
        }

        public void Execute(Monitor<LoadSourceTextParams, LoadSourceTextResult> monitor)
        {
            StringBuilder sbText = new StringBuilder();
            using (TextReader reader = monitor.Parameter.Source.OpenText())
            {
                string line;
                // The count and Running are tested before ReadLine, so no line is read past the
                // limit or after a stop. A LineCount of zero or less gives empty text.
                for (int intLine = 0; intLine < monitor.Parameter.LineCount && monitor.Running && (line = reader.ReadLine()) != null; intLine++)
                {
                    // Every line, the last one too, ends with a newline.
                    sbText.AppendLine(line);
                }
            }
            monitor.Result = new LoadSourceTextResult { Result = sbText.ToString() };
        }

        public void Abandon()
        {
        }
    }
}
