/*
 * Holds the values a script can read about the source being processed. Each text property starts
 * empty and not null.
 */
using System;

namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// Tokens of the source being processed, for example {Source.Name}.
    /// </summary>
    public class SourcePresenter
    {
        public string ContainerID { get; set; } = string.Empty;
        public string ProfileID { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to local time at the moment the presenter is created.
        /// </summary>
        public DateTime DateCreated { get; set; } = DateTime.Now;
        public long RowNumber { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public string Extension { get; set; } = string.Empty;
    }
}
