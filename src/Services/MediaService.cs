using System.Threading.Tasks;
using EvroRa.Enums;
using EvroRa.Services.Interface;
using EvroRa.ViewModel;
using Xamarin.Essentials;

namespace EvroRa.Services
{
    /// <summary>
    /// Gets a receipt from the camera, the phone's photos or its files and opens it for upload.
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
            var file = option == MediaOptions.TakePhoto ? await MediaPicker.CapturePhotoAsync()
                : option == MediaOptions.PickPhoto ? await MediaPicker.PickPhotoAsync()
                : await FilePicker.PickAsync();
            if (file != null)
                await _navigationService.PushAsync<UploadReceiptViewModel>(file.FullPath);
        }
    }
}
