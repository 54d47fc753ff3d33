/*
 * Item model holding a product code and a license file path as plain notifying properties; unlike
 * ContentLicenseModel, setting LicensePath does not read the file.
 */
using LicenseTool.ViewModel.Model;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    public class ContentProductModel : LicenseItemModel
    {
        public ContentProductModel()
        { }

        private string _code;

        public string Code
        {
            get => _code;
            set => SetAndNotify(ref _code, value);
        }

        private string _licensePath;

        public string LicensePath
        {
            get => _licensePath;
            set => SetAndNotify(ref _licensePath, value);
        }
    }
}
