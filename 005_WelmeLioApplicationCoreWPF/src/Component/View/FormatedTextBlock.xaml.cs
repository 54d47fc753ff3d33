using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Control;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Component.View
{
	/// <summary>
	/// Interaction logic for FormatedTextBlock.xaml
	/// </summary>
	public partial class FormatedTextBlock : UserControl
	{

		#region attached properties
		/// <summary>
		/// attached property descriptor for xml text
		/// </summary>
		public static readonly DependencyProperty XmlTextProperty =
			DependencyProperty.RegisterAttached("XamlText", typeof(string), typeof(FormatedTextBlock)
				, new FrameworkPropertyMetadata(string.Empty // & propertyMetadata
					, FrameworkPropertyMetadataOptions.AffectsRender |
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
					, XmlTextPropertyChangedHandler
				)
			);
		#endregion attached properties

		#region construction and destruction

		/// <summary>
		/// tbContent exists only after InitializeComponent, and XamlText reads and writes through
		/// it.
		/// </summary>
		public FormatedTextBlock()
		{
			// initialize
			InitializeComponent();
		}
		#endregion construction and destruction

		#region model

		/// <summary>
		/// access to the core xml text content
		/// </summary>
		public string XamlText
		{
			get { return TextBlockProperties.GetXamlValue(tbContent); }
			set { TextBlockProperties.SetXamlValue(tbContent, value); }
		}
		/// <summary>
		/// update the attach model when the property changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void XmlTextPropertyChangedHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			FormatedTextBlock model = (sender as FormatedTextBlock);
			if (model != null)
			{
				// update if necessary
				model.XamlText = e.NewValue as string;
			}
			// note: we do not enter the new value into the attachedModel because this creates a loop
		}
		#endregion model

		#region commands

		/// <summary>
		/// Routes every hyperlink inside the scroll viewer through the mediator as an open-link
		/// message instead of default navigation.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(e.Uri.ToString()));
		}
		#endregion commands

	}
}
