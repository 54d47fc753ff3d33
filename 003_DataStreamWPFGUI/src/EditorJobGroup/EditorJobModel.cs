namespace DataStream.WPFGUI.EditorJobGroup
{
    public class EditorJobModel
    {
    }
}
