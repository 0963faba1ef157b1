/*
 * Extends Button with four dependency properties (an image source, a background opacity, and an
 * image width and height) so that XAML styles and bindings can set them on each button. The static
 * constructor registers each property once with its default. The CLR properties only forward to
 * GetValue and SetValue. The class draws nothing itself, so how these values show up depends on
 * the template applied to the control.
 */
namespace JALLATIX.Collaborate.Installation.Themes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// 图片按钮
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Image
        /// </summary>
        public static readonly DependencyProperty ImageProperty;

        /// <summary>
        /// 背景不透明度
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty;

        /// <summary>
        /// 图片宽度
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty;

        /// <summary>
        /// 图片高度
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty;

        /// <summary>
        /// Defaults are null for the image, 1.0 for the opacity and 20.0 for both sizes. They are
        /// written as double literals because Register rejects a default whose type differs from
        /// the property type, so 20 instead of 20.0 would throw when the type is first used.
        /// AffectsParentMeasure makes any change to the three numeric values invalidate the
        /// parent's measure pass.
        /// </summary>
        static ImageButton()
        {
            ImageButton.ImageProperty =
                DependencyProperty.Register(nameof(Image), typeof(ImageSource), typeof(ImageButton),
                    new FrameworkPropertyMetadata(null));
            ImageButton.BackgroundOpacityProperty = DependencyProperty.Register(nameof(BackgroundOpacity),
                typeof(double), typeof(ImageButton),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
            ImageButton.ImageWidthProperty = DependencyProperty.Register(nameof(ImageWidth), typeof(double),
                typeof(ImageButton),
                new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
            ImageButton.ImageHeightProperty = DependencyProperty.Register(nameof(ImageHeight), typeof(double),
                typeof(ImageButton),
                new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        }

        /// <summary>
        /// 图片
        /// </summary>
        public ImageSource Image
        {
            // Bindings, styles and animations set the dependency property directly without calling
            // these wrappers, so logic added here would be skipped in those cases.
            get { return (ImageSource) base.GetValue(ImageButton.ImageProperty); }
            set { base.SetValue(ImageButton.ImageProperty, value); }
        }
        
        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get { return (double) base.GetValue(ImageButton.ImageWidthProperty); }
            set { base.SetValue(ImageButton.ImageWidthProperty, value); }
        }

        /// <summary>
        /// 背景不透明度
        /// </summary>
        public double BackgroundOpacity
        {
            get { return (double) base.GetValue(ImageButton.BackgroundOpacityProperty); }
            set { base.SetValue(ImageButton.BackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get { return (double) base.GetValue(ImageButton.ImageHeightProperty); }
            set { base.SetValue(ImageButton.ImageHeightProperty, value); }
        }
    }
}
