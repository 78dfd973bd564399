/*
 * Builds the list row for a light: a circular image, a name label, and a column holding a switch
 * and a busy indicator, laid out horizontally. The constructor binds these children to paths on
 * the row's BindingContext ("BorderColor", "Image", "Name", "On", "IsSwitchVisible",
 * "IsToggling"), not to this cell's own bindable properties. Image size and switch column width
 * depend on whether the app runs on iOS. A red delete button is also built hidden at zero width
 * and layered over the row in an AbsoluteLayout.
 */
using Defiant.Resources;
using System.IO;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Platform.Services.Media;

namespace Defiant.Views
{
    /// <summary>
    /// Cells used to represent a Light 
    /// </summary>
    public class LightCell : ViewCell
    {
        #region Custom Properties

        // The Border Color property of the image
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<LightCell, Color>(x => x.BorderColor, Constants.Colors.Gray);

        public Color BorderColor
        {
            get
            {
                return (Color)GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
            }
        }

        // The On property of the Light
        public static readonly BindableProperty OnProperty = BindableProperty.Create<LightCell, bool>(x => x.On, false);

        public bool On
        {
            get
            {
                return (bool)GetValue(OnProperty);
            }
            set
            {
                SetValue(OnProperty, value);
            }
        }

        // The Image Source of the Light
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create<LightCell, string>(x => x.ImageSource, "no_light.png");

        /// <summary>
        /// Defaults to "no_light.png". The constructor binds the image to the context's "Image"
        /// path, not to this property.
        /// </summary>
        public string ImageSource
        {
            get
            {
                return (string)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        // The property that controls the visibility of the switch when the light is scanned
        public static readonly BindableProperty IsSwitchVisibleProperty = BindableProperty.Create<LightCell, bool>(x => x.IsSwitchVisible, false);

        public bool IsSwitchVisible
        {
            get
            {
                return (bool)GetValue(IsSwitchVisibleProperty);
            }
            set
            {
                SetValue(IsSwitchVisibleProperty, value);
            }
        }

        // The property that will determine the dimensions of the image dependent upon the device
        private int ImageDimension
        {
            // Device.OS is checked on every read. The image is 70 on iOS and 60 elsewhere, so the
            // main row requests a height of 110 or 100.
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    return 70;
                }
                else
                {
                    return 60;
                }

            }
        }

        /// <summary>
        /// Width of the switch and spinner column: 100 on iOS, 60 elsewhere.
        /// </summary>
        private int SwitchWidth
        {
            get
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    return 100;
                }
                else
                {
                    return 60;
                }
            }
        }

        // The property that will indicate light is saved
        public static readonly BindableProperty IsSavedProperty = BindableProperty.Create<LightCell, bool>(x => x.IsSaved, false);

        /// <summary>
        /// No binding in the constructor reads IsSaved.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return (bool)GetValue(IsSavedProperty);
            }
            set
            {
                SetValue(IsSavedProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// The view tree is built once per cell, so the platform sizes are fixed at construction.
        /// </summary>
        public LightCell()
        {
            #region View Components

            // Declared as Image, but it is an ImageCircle instance, so binding BorderColorProperty
            // on it works.
            Image image = new ImageCircle
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = ImageDimension,
                HeightRequest = ImageDimension,
                Aspect = Aspect.AspectFit
            };
            // This path resolves against the row's BindingContext, not against the cell's own
            // BorderColor.
            image.SetBinding(ImageCircle.BorderColorProperty, "BorderColor");
            image.SetBinding(Image.SourceProperty, "Image");

            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Constants.Colors.DarkGray,
                FontSize = 16
            };
            // The label shows the context's Name and fills the space left between the image and
            // the switch column.
            label.SetBinding(Label.TextProperty, "Name");

            LightSwitch lightSwitch = new LightSwitch
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The switch state follows the context's On. The switch stays hidden until the
            // context's IsSwitchVisible is true, matching its default of false.
            lightSwitch.SetBinding(Switch.IsToggledProperty, "On");
            lightSwitch.SetBinding(Switch.IsVisibleProperty, "IsSwitchVisible");


            // IsRunning is always true, so whether the spinner is seen depends only on its
            // visibility bound to IsToggling. It shares the column with the switch.
            ActivityIndicator actInd = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.Gray
            };
            actInd.SetBinding(VisualElement.IsVisibleProperty, "IsToggling");

            #endregion

            #region Layout

            // Layout constructor for the switch and activity indicator
            StackLayout switchLayout = new StackLayout
            {
                WidthRequest = SwitchWidth,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Children =
                    {
                        lightSwitch, actInd
                    }
            };


            // Main layout constructor here
            StackLayout mainLayout = new StackLayout
            {
                Padding = 10,
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                        image, label, switchLayout
                    },
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = ImageDimension + 40,
                VerticalOptions = LayoutOptions.Fill
            };

            #endregion


            #region Custom Swipe To Delete

            //// Layout constructor for delete layout button
            var deleteButton = new Button
            {
                Text = DefiantResources.Delete,
                BackgroundColor = Constants.Colors.Red,
                BorderRadius = 0,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 0.0
            };

            // The button and its container start hidden at zero width, so at first only the main
            // row is visible.
            var deleteContainer = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                Children = { deleteButton },
                WidthRequest = 0d
            };

            // Neither child is given layout bounds, so both sit at the overlay's origin.
            // deleteContainer is added last and is drawn above mainLayout.
            var overlay = new AbsoluteLayout
            {
                Children =
                {
                    mainLayout,
                    deleteContainer
                }
            };

            // The overlay, not mainLayout, becomes the cell's view, so the delete container stays
            // layered over the row.
            View = overlay;

            #endregion

        }
    }
}
