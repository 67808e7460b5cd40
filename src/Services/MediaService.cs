using System.Threading.Tasks;
using EvroRa.Enums;
using EvroRa.Services.Interface;
using EvroRa.ViewModel;
using Xamarin.Essentials;

namespace EvroRa.Services
{
    /// <summary>
    /// Gets a receipt picture from the camera or the phone's photos and opens it for upload.
    /// </summary>
    public class MediaService : IMediaService
    {
        private readonly INavigationService _navigationService;

        public MediaService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Nothing happens when the member cancels the pick.
        /// </summary>
        public async Task GetMediaAsync(MediaOptions option)
        {
            var photo = option == MediaOptions.TakePhoto ? await MediaPicker.CapturePhotoAsync() : await MediaPicker.PickPhotoAsync();
            if (photo != null)
                await _navigationService.PushAsync<UploadReceiptViewModel>(photo.FullPath);
        }
    }
}
