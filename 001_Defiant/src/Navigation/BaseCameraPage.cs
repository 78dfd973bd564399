/*
 * Base page that lets the user take or choose a photo and records the saved image's name for
 * subclasses. SetImageClicked shows an action sheet and runs TakePicture or SelectPicture. It
 * passes the photo path to the platform image helper, and the name that helper returns becomes
 * ImageName. The constructor resolves the platform services and captures a task scheduler, so it
 * needs a current synchronization context. Picker failures and cancellations yield a null photo,
 * which leaves ImageName unchanged.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using XLabs.Platform.Services.Media;
using Defiant.Interface;
using Defiant.Resources;

namespace Defiant
{
    public abstract class BaseCameraPage : ContentPage
    {
        readonly IImageHelper _imageResizer;
        readonly IMediaPicker _mediaPicker;
        readonly TaskScheduler _scheduler;
        readonly IStatusBarHelper _statusBarHelper;

        public BaseCameraPage()
        {
            _imageResizer = DependencyService.Get<IImageHelper>();
            _mediaPicker = DependencyService.Get<IMediaPicker>();
            _statusBarHelper = DependencyService.Get<IStatusBarHelper>();
            // Captured here so the TakePicture continuation runs on the constructing thread's
            // context.
            _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        protected string ImageName
        {
            get;
            private set;
        }

        public async void SetImageClicked(object sender, EventArgs args)
        {
            var action = await DisplayActionSheet(null, DefiantResources.Cancel, null, DefiantResources.TakePhoto, DefiantResources.ChoosePhoto);

            await Task.Delay(300);

            // Cleared only while a picker may be open and set back afterwards, whichever action
            // was chosen, including Cancel.
            App.ShouldPopToRootOnSleep = false;

            MediaFile photo = null;
            if(action == DefiantResources.TakePhoto)
            {
                photo = await TakePicture();
            }
            else if(action == DefiantResources.ChoosePhoto)
            {
                photo = await SelectPicture();
            }

            App.ShouldPopToRootOnSleep = true;

            if(photo != null)
            {
                // A failed save is swallowed, so ImageName keeps any earlier value.
                try {
                    ImageName = _imageResizer.SaveImage(photo.Path);
                } catch(Exception) {
                }
            }
        }

        async Task<MediaFile> SelectPicture()
        {
            try {
                var photo = await _mediaPicker.SelectPhotoAsync(new CameraMediaStorageOptions
                {
                    DefaultCamera = CameraDevice.Rear
                });

                _statusBarHelper.SetStatusBarColor();

                return photo;
            } catch(Exception) {
                return null;
            }
        }



        async Task<MediaFile> TakePicture()
        {
            var photo = await _mediaPicker.TakePhotoAsync(new CameraMediaStorageOptions
            {
                DefaultCamera = CameraDevice.Rear
            }).ContinueWith(t => 
            {
                // Faulted or canceled camera tasks become null instead of rethrowing, so callers
                // get no exception from the picker itself.
                if(t.IsFaulted || t.IsCanceled)
                {
                    return null;
                }
                    
                return t.Result;
            }, _scheduler);

            return photo;
        }
    }
}
