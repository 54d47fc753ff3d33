using DataStream.WPFGUI.WindowView.Main.Interface;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Parameters;

/// <summary>
/// Carries the document container into the data builder window.
/// </summary>
public class DataBuilderParameters
{
	private readonly IDocumentContainer _documentContainer;

	public DataBuilderParameters(IDocumentContainer documentContainer)
	{
		this._documentContainer = documentContainer;
	}

	public IDocumentContainer Document => this._documentContainer;		
}
