using System.Windows;
using System.Windows.Controls;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Scripting;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.WPFGUI.Controls;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.Architecture.EntityRelationship;

namespace WelmeLio.ApplicationCore.WPF.Control
{
    public class ProductMenuItem : MenuItem
    {
        private RelayCommand _rcNavigateExternal;
        private const string PRODUCT_HOLDER = "#PROD_HOLDER#";

        public ProductMenuItem() : base()
        {
            // Takes the implicit MenuItem style so this subclass looks like the other menu items.
            this.SetResourceReference(StyleProperty, typeof(MenuItem));

            // Add a dummy holder to ensure the sub menu shows normally
            this.Items.Add(new MenuItem() { Header = PRODUCT_HOLDER });
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            // If it only has the 1 item check if its the dummy item, if so remove it and add the products

            if (this.Items.Count == 1)
            {
                if (this.Items[0] is MenuItem miProduct)
                {
                    if (object.Equals(miProduct.Header, PRODUCT_HOLDER))
                    {
                        LoadProducts();
                    }
                }
            }

            base.OnSubmenuOpened(e);
        }

        private RelayCommand CommandNavigateExternal
        {
            get
            {
                return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal));
            }
        }

        private void ActionNavigateExternal(object objParams)
        {
            // Empty or missing links are ignored instead of sending an empty open request.
            string strParameter = objParams.GetParameter(string.Empty);
            if (string.IsNullOrEmpty(strParameter) == false)
            {
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(strParameter));
            }
        }

        private void LoadProducts()
        {
            // Just return if the IAppExternalProductService is not yet initialised
            IAppExternalProductService appExternalProductService = ApplicationInstance.Current.Services.Locate<IAppExternalProductService>();

            // If the service is not ready the placeholder stays, so a later opening tries again.
            if (appExternalProductService.IsInitialised() == false)
            {
                return;
            }

            var tokens = new TokenProcessor(new TokenResolverObject(new TokenSupplierProductEnv()));

            // Clear the dummy holder so the controls are not duplicated
            this.Items.Clear();

            // Elements aren't added to the DOM until the MenuItem is open for the first time, it's in our best interest to keep
            // these items light and not too complex to avoid performance hits.
            foreach (var product in appExternalProductService.ExternalProducts)
            {
                // Load all product menus, skip invisible ones
                if (appExternalProductService.IsProductVisible(product.Code))
                {
                    this.Items.Add(new MenuItem
                    {
                        Header = product.Name,
                        Icon = product.Icon,
                        Command = CommandNavigateExternal,
                        CommandParameter = tokens.ResolveStringTokens($"<%MakeProductLink('{product.Code}','Home')%>", "#Missing#"),
                        ToolTip = new ApplicationToolTip { Header = product.Name, Icon = product.Icon, Body = tokens.ResolveStringTokens(product.Description, "#Missing#") },
                    });
                }
            }
        }
    }
}
