/*
 * Holds the shared update-check state that is serialized to JSON. The constructor sets Unknown,
 * Stopped and empty strings, so a fresh instance reads as an idle, error-free state.
 */
namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Model
{
    public class UpdateShareStateModel
    {
        public UpdateShareStateModel()
        {
            UpdateState = Constant.UpdateState.Unknown;
            NewVersion = string.Empty;
            ProcessState = Constant.UpdateProcessState.Stopped;
            ErrorMessage = string.Empty;
        }
        public Constant.UpdateState UpdateState { get; set; }
        public string NewVersion { get; set; }
        public Constant.UpdateProcessState ProcessState { get; set; }
        public string ErrorMessage { get; set; }
    }
}
