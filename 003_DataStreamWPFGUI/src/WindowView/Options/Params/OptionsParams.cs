namespace DataStream.WPFGUI.WindowView.Options.Params
{
    public class OptionsParams
    {
    }
}
