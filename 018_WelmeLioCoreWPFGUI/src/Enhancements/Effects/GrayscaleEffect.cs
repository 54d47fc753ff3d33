/*
 * Wraps a compiled pixel shader as a WPF effect. The Input sampler feeds sampler register s0, and
 * FilterColor feeds constant register c0 with white as its default. The constructor loads the
 * shader from this assembly's resources and then pushes both current property values to the
 * shader.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WelmeLio.Core.WPFGUI.Enhancements.Effects
{
	public class GrayscaleEffect : ShaderEffect
	{
		public static readonly DependencyProperty InputProperty =
			RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

		public static readonly DependencyProperty FilterColorProperty =
			DependencyProperty.Register("FilterColor", typeof(Color), typeof(GrayscaleEffect),
				// The following line is important: the ShaderEffect.PixelShaderConstantCallback(0) 
				// specifies that FilterColor corresponds to the shader register c0.
				new UIPropertyMetadata(Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(0)));

		public GrayscaleEffect()
		{
			PixelShader pixelShader = new PixelShader();
			// The default of the design-mode property is true inside a XAML designer and false at
			// run time, so the shader file is loaded only outside the designer; in the designer
			// the effect keeps an empty PixelShader.
			DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement))!;
			PropertyMetadata properties = descriptor.Metadata;
			if (!(bool)properties.DefaultValue)
			{
				// The pack URI uses the name of the assembly containing this code, so Grayscale.ps
				// must be built into that assembly under this folder path.
				pixelShader.UriSource = new Uri($"/{Assembly.GetExecutingAssembly().GetName().Name};component/Enhancements/Effects/Grayscale.ps", UriKind.Relative);
			}

			this.PixelShader = pixelShader;

			// Without these calls the shader would get no input or color until each property next
			// changed.
			this.UpdateShaderValue(InputProperty);
			this.UpdateShaderValue(FilterColorProperty);
		}

		public Brush Input
		{
			get => (Brush)this.GetValue(InputProperty);
			set => this.SetValue(InputProperty, value);
		}

		public Color FilterColor
		{
			get => (Color)this.GetValue(FilterColorProperty);
			set => this.SetValue(FilterColorProperty, value);
		}
	}
}
