/*
 * Links the engine's job rule types to the editor's view models, to short string codes, and to the
 * option lists the editor shows. The static constructor fills three lookup tables once: single
 * rule types to view-model types, rule arrays per category to multi view-model types, and rule
 * types to codes. CreateEditorViewModel builds a view model for a rule or an array through the
 * matching table, and ResolveCode returns the code for a rule instance. The Get...Tags methods
 * yield label-code pairs whose codes equal those registered for the same kinds, so a selected
 * entry can be compared with a rule's resolved code.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using DataStream.WPFGUI.EditorJob.DataCleaner;
using DataStream.WPFGUI.EditorJob.Interface;
using DataStream.WPFGUI.EditorJob.OutputContainer;
using DataStream.WPFGUI.EditorJob.OutputFormat;
using DataStream.WPFGUI.EditorJob.OutputLogger;
using DataStream.WPFGUI.EditorJob.OutputShaper;
using DataStream.WPFGUI.EditorJob.SourceContainer;
using DataStream.WPFGUI.EditorJob.SourceProfile;
using WelmeLio.Core.MVVM.Mapper;
using WelmeLio.Core.Text.Common;
using System.Collections.Generic;
using WelmeLio.Core.Text.Helper;

namespace DataStream.WPFGUI.EditorJobGroup.Mapper;

public static class JobViewMapper
{
    /// <summary>
    /// Pairs single rule types with the editor view-model types created for them; a rule type is
    /// only mapped here if it has a Register call in the static constructor.
    /// </summary>
    private static readonly TypeToConstructorMapper s_objectMapJobToModel;
    /// <summary>
    /// Keyed by arrays of each category's base rule type, for editors that show several rules of
    /// one category together.
    /// </summary>
    private static readonly TypeToConstructorMapper s_objectMapJobToModelMulti;
    /// <summary>
    /// Codes are not unique across categories: "directory", "azure_blob" and "sql_server" serve
    /// both source and output containers, and "csv", "token", "xml", "json" and "sql_table" serve
    /// both profiles and formats. A code therefore identifies a rule type only together with its
    /// category.
    /// </summary>
    private static readonly TypeToValueMapper<string> s_objectMapJobToCode;

    static JobViewMapper()
    {
        #region [======= JobRule to Editor JobViewModel =======]

        // Each Register call pairs a rule type with the view-model type the editor uses for it,
        // grouped as sources, profiles, cleaner references, outputs, shapers, the logger and
        // formats.
        s_objectMapJobToModel = new();

        s_objectMapJobToModel.Register<
            RuleSource_Directory,
            JobEditor_SourceDirectoryModel>();

        s_objectMapJobToModel.Register<
            RuleSource_AzureBlob,
            JobEditor_SourceAzureBlobModel>();

        s_objectMapJobToModel.Register<
            RuleSource_SQLServer,
            JobEditor_SourceSQLServerModel>();

        s_objectMapJobToModel.Register<
            RuleSource_HTTPRequest,
            JobEditor_SourceHTTPRequestModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_CSV,
            JobEditor_ProfileCSVModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_Token,
            JobEditor_ProfileTokenModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_XML,
            JobEditor_ProfileXMLModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_JSON,
            JobEditor_ProfileJSONModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_SQLTable,
            JobEditor_ProfileSQLTableModel>();

        s_objectMapJobToModel.Register<
            RuleProfile_HTMLTable,
            JobEditor_ProfileHTMLTableModel>();

        // The two cleaner reference kinds each get their own view model, matching the codes
        // "cleaner_file" and "cleaner_embed" below.
        s_objectMapJobToModel.Register<
            CleanerReferenceExternal,
            JobEditor_CleanerExternalModel>();

        s_objectMapJobToModel.Register<
            CleanerReferenceEmbedded,
            JobEditor_CleanerEmbeddedModel>();

        s_objectMapJobToModel.Register<
            RuleOutput_Directory,
            JobEditor_OutputDirectoryModel>();

        s_objectMapJobToModel.Register<
            RuleOutput_AzureBlob,
            JobEditor_OutputAzureBlobModel>();

        s_objectMapJobToModel.Register<
            RuleOutput_SQLServer,
            JobEditor_OutputSQLServerModel>();

        s_objectMapJobToModel.Register<
            RuleShaper_RowCount,
            JobEditor_Shaper_RowCountModel>();

        s_objectMapJobToModel.Register<
            RuleShaper_RowRatio,
            JobEditor_Shaper_RowRatioModel>();

        s_objectMapJobToModel.Register<
            RuleShaper_RowFilter,
            JobEditor_Shaper_RowFilterModel>();

        s_objectMapJobToModel.Register<
            RuleShaper_ColumnValue,
            JobEditor_Shaper_ColumnValueModel>();

        s_objectMapJobToModel.Register<
            RuleLogger_File,
            JobEditor_LoggerFileModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_CSV,
            JobEditor_FormatCSVModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_Token,
            JobEditor_FormatTokenModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_HTML,
            JobEditor_FormatHTMLModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_XML,
            JobEditor_FormatXMLModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_JSON,
            JobEditor_FormatJSONModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_TextTemplate,
            JobEditor_FormatTextTemplateModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_SQLTable,
            JobEditor_FormatSQLTableModel>();

        s_objectMapJobToModel.Register<
            RuleFormat_SQLiteDb,
            JobEditor_FormatSQLiteDbModel>();

        #endregion
        #region [======= JobRule to Editor JobViewModel Multi=======]

        // One registration per category, and none for cleaner references, so arrays of rules from
        // the six categories each map to that category's multi view model.
        s_objectMapJobToModelMulti = new();

        s_objectMapJobToModelMulti.Register<
            RuleSource_Base[],
            JobEditor_Source_MultiModel>();

        s_objectMapJobToModelMulti.Register<
            RuleProfile_Base[],
            JobEditor_Profile_MultiModel>();

        s_objectMapJobToModelMulti.Register<
            RuleOutput_Base[],
            JobEditor_Output_MultiModel>();

        s_objectMapJobToModelMulti.Register<
            RuleShaper_Base[],
            JobEditor_Shaper_MultiModel>();

        s_objectMapJobToModelMulti.Register<
            RuleFormat_Base[],
            JobEditor_Format_MultiModel>();

        s_objectMapJobToModelMulti.Register<
            RuleLogger_Base[],
            JobEditor_Logger_MultiModel>();

        #endregion
        #region [======= JobRule to Code =======]

        // These strings must stay equal to the codes the Get...Tags methods return for the same
        // kinds, or a rule's resolved code will not match any entry of its tag list.
        s_objectMapJobToCode = new();

        s_objectMapJobToCode.Add<RuleSource_Directory>("directory");
        s_objectMapJobToCode.Add<RuleSource_AzureBlob>("azure_blob");
        s_objectMapJobToCode.Add<RuleSource_HTTPRequest>("http_request");
        s_objectMapJobToCode.Add<RuleSource_SQLServer>("sql_server");

        s_objectMapJobToCode.Add<RuleProfile_CSV>("csv");
        s_objectMapJobToCode.Add<RuleProfile_Token>("token");
        s_objectMapJobToCode.Add<RuleProfile_HTMLTable>("html_table");
        s_objectMapJobToCode.Add<RuleProfile_XML>("xml");
        s_objectMapJobToCode.Add<RuleProfile_JSON>("json");
        s_objectMapJobToCode.Add<RuleProfile_SQLTable>("sql_table");

        // Cleaner references have codes here but no tag list in this class.
        s_objectMapJobToCode.Add<CleanerReferenceExternal>("cleaner_file");
        s_objectMapJobToCode.Add<CleanerReferenceEmbedded>("cleaner_embed");

        s_objectMapJobToCode.Add<RuleOutput_Directory>("directory");
        s_objectMapJobToCode.Add<RuleOutput_AzureBlob>("azure_blob");
        s_objectMapJobToCode.Add<RuleOutput_SQLServer>("sql_server");

        s_objectMapJobToCode.Add<RuleShaper_RowCount>("split_row_count");
        s_objectMapJobToCode.Add<RuleShaper_RowRatio>("split_row_ratio");
        s_objectMapJobToCode.Add<RuleShaper_RowFilter>("split_row_filter");
        s_objectMapJobToCode.Add<RuleShaper_ColumnValue>("split_col_value");

        s_objectMapJobToCode.Add<RuleLogger_File>("file");

        s_objectMapJobToCode.Add<RuleFormat_CSV>("csv");
        s_objectMapJobToCode.Add<RuleFormat_Token>("token");
        s_objectMapJobToCode.Add<RuleFormat_HTML>("html");
        s_objectMapJobToCode.Add<RuleFormat_XML>("xml");
        s_objectMapJobToCode.Add<RuleFormat_JSON>("json");
        s_objectMapJobToCode.Add<RuleFormat_TextTemplate>("text_template");
        s_objectMapJobToCode.Add<RuleFormat_SQLTable>("sql_table");
        s_objectMapJobToCode.Add<RuleFormat_SQLiteDb>("sqlite_db");

        #endregion
    }

    /// <summary>
    /// Uses the single-rule table with TRule as the lookup type; the call passes tRule first and
    /// again after documentContainer, and the mapper decides how these reach the registered view
    /// model. Example: for TRule RuleFormat_CSV, the registration above pairs it with
    /// JobEditor_FormatCSVModel.
    /// </summary>
    public static TViewModel CreateEditorViewModel<TRule, TViewModel>(
        IJobContainer documentContainer, TRule tRule)
    {
        return 
            s_objectMapJobToModel.Create<TRule, TViewModel>(tRule, documentContainer, tRule);
    }

    /// <summary>
    /// Overload for several rules of one category: it uses the multi table keyed by TRule[], so
    /// only TRule types registered there as arrays are mapped. Example: RuleShaper_Base maps to
    /// JobEditor_Shaper_MultiModel.
    /// </summary>
    public static TViewModel CreateEditorViewModel<TRule, TViewModel>(
        IJobContainer documentContainer, TRule[] tRules)
    {
        return 
            s_objectMapJobToModelMulti.Create<TRule[], TViewModel>(tRules, documentContainer, tRules);
    }

    /// <summary>
    /// Resolves the code from the rule instance; the result is meaningful only within the rule's
    /// category, since both RuleSource_Directory and RuleOutput_Directory give "directory". What
    /// comes back for a type with no registered code is decided by the mapper.
    /// </summary>
    public static string ResolveCode(JobRule_Base jobRule)
    {
        return s_objectMapJobToCode.Resolve(jobRule, null);
    }

    /// <summary>
    /// Each entry pairs a display label with the code registered for the matching source container
    /// rule type; the other tag lists below follow the same pattern for their categories.
    /// </summary>
    public static IEnumerable<ListEntry<string>> GetSourceContainerTags()
    {
        yield return new ListEntry<string>("Directory", "directory");
        yield return new ListEntry<string>("Azure Blob Storage", "azure_blob");
        yield return new ListEntry<string>("SQL Server", "sql_server");
        yield return new ListEntry<string>("HTTP Request", "http_request");
    }

    public static IEnumerable<ListEntry<string>> GetSourceProfileTags()
    {
        yield return new ListEntry<string>("CSV", "csv");
        yield return new ListEntry<string>("Token", "token");
        yield return new ListEntry<string>("XML", "xml");
        yield return new ListEntry<string>("JSON", "json");
        yield return new ListEntry<string>("SQL Table", "sql_table");
        yield return new ListEntry<string>("HTML Table", "html_table");
    }

    public static IEnumerable<ListEntry<string>> GetOutputContainerTags()
    {
        yield return new ListEntry<string>("Directory", "directory");
        yield return new ListEntry<string>("Azure Blob Storage", "azure_blob");
        yield return new ListEntry<string>("SQL server", "sql_server");
    }

    public static IEnumerable<ListEntry<string>> GetOutputShaperTags()
    {
        // The "none" code has no rule type in the code table, so no rule resolves to it.
        yield return new ListEntry<string>("None", "none");
        yield return new ListEntry<string>("Split - Row Count", "split_row_count");
        yield return new ListEntry<string>("Split - Row Ratio", "split_row_ratio");
        yield return new ListEntry<string>("Split - Row Filter", "split_row_filter");
        yield return new ListEntry<string>("Split - Column Value", "split_col_value");
    }

    public static IEnumerable<ListEntry<string>> GetOutputLoggerTags()
    {
        // As with shapers, "none" matches no registered rule, while "file" matches
        // RuleLogger_File.
        yield return new ListEntry<string>("None", "none");
        yield return new ListEntry<string>("File", "file");
    }

    public static IEnumerable<ListEntry<string>> GetOutputFormatTags()
    {
        // Lists every format code registered in the code table, eight in all.
        yield return new ListEntry<string>("CSV", "csv");
        yield return new ListEntry<string>("Token", "token");
        yield return new ListEntry<string>("HTML", "html");
        yield return new ListEntry<string>("XML", "xml");
        yield return new ListEntry<string>("JSON", "json");
        yield return new ListEntry<string>("Text Template", "text_template");
        yield return new ListEntry<string>("SQL Table", "sql_table");
        yield return new ListEntry<string>("SQLite Database", "sqlite_db");
    }
}
