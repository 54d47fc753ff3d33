/*
 * Shows formatted text in the inner tbContent element and turns hyperlink clicks into messages.
 * The XamlText dependency property's change handler and the CLR XamlText accessor both go through
 * TextBlockProperties on tbContent, so the text is stored on and read back from that element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WelmeLio.Core.Architecture.Mediator;
using WelmeLio.Core.WPFGUI.AttachedProperties;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Component {
	/// <summary>
	///     Interaction logic for FormatedTextBlock.xaml
	/// </summary>
	public partial class FormatedTextBlock:UserControl {
		public static readonly DependencyProperty XmlTextProperty = DependencyProperty.RegisterAttached( "XamlText", typeof( string ),
			typeof( FormatedTextBlock ),
			new FrameworkPropertyMetadata( string.Empty, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, XmlTextPropertyChangedHandler ) );

		public FormatedTextBlock() {
			InitializeComponent();
		}

		public string XamlText {
			get { return TextBlockProperties.GetXamlValue( tbContent ); }
			set { TextBlockProperties.SetXamlValue( tbContent, value ); }
		}

		private static void XmlTextPropertyChangedHandler( DependencyObject sender, DependencyPropertyChangedEventArgs e ) {
			var f = sender as FormatedTextBlock;
			if ( f != null ) {
				f.XamlText = e.NewValue as string;
			}
		}

		/// <summary>
		/// Rather than navigating itself, the control sends the clicked URI as a MsgOpenLink
		/// message through Messenger, so opening the link is left to whoever handles that message.
		/// </summary>
		private void Hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e ) {
			Messenger.SendOne( this, new MsgOpenLink( e.Uri.ToString() ) );
		}
	}
}
