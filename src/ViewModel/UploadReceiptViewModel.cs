using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.Interface;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Adds a picked photo or document to the receipt folder, under a label and, when one is
    /// chosen, an expense category; then the receipt list is shown again, reloaded.
    /// </summary>
    public class UploadReceiptViewModel : AppViewModel
    {
        private readonly IReceiptService _receiptService;

        private string _fileName;
        private List<ReceiptCategoryDTO> _category;
        private ReceiptCategoryDTO _selectedCategory;

        protected override PageName PageName => PageName.ReceiptFolder;

        /// <summary>
        /// The picked file on the phone.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// A PDF is uploaded as a document, anything else as an image.
        /// </summary>
        public FileType FileType { get; }

        /// <summary>
        /// The receipt's label; the picked file's name until the member changes it.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        /// <summary>
        /// The expense categories a receipt can be filed under.
        /// </summary>
        public List<ReceiptCategoryDTO> Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public ReceiptCategoryDTO SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        public RelayCommand SaveCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <param name="filePath">The photo or document the member picked.</param>
        public UploadReceiptViewModel(IReceiptService receiptService, string filePath)
        {
            _receiptService = receiptService;

            FilePath = filePath;
            FileType = string.Equals(Path.GetExtension(filePath), ".pdf", StringComparison.OrdinalIgnoreCase) ? FileType.Document : FileType.Image;
            FileName = Path.GetFileNameWithoutExtension(filePath);

            SaveCommand = new RelayCommand(async () => await Save());
            CancelCommand = new RelayCommand(async () => await Cancel());
        }

        public override async Task Init()
        {
            await base.Init();
            Category = _receiptService.GetCategory();
        }

        private async Task Save()
        {
            SaveCommand.CanRun = false;
            ShowMainLoader = true;

            var bytes = await Task.Run(() => System.IO.File.ReadAllBytes(FilePath));

            // Without an Id the server adds the receipt; Bytes carries the file.
            var receipt = new ReceiptDataDto
            {
                FileName = FileName?.Trim(),
                FileType = FileType,
                UploadDate = DateTimeOffset.Now,
                Service = SelectedCategory == null ? null : new ReceiptServiceDto
                {
                    Id = int.TryParse(SelectedCategory.Id, out var id) ? id : 0,
                    Name = SelectedCategory.Name
                },
                Bytes = Convert.ToBase64String(bytes)
            };

            var response = await _receiptService.SaveReceipt(receipt);
            if (await HandleServiceResponseAsync(response?.Status, response == null ? Strings.ServiceError : response.Error))
            {
                await DisplayAlert(Strings.Success, Strings.NewReceiptAdded, Strings.Ok);
                await Navigation.PopAsync();

                // After the pop the receipt list is on top; it loads again to show the new
                // receipt.
                if (Navigation.CurrentViewModel is ReceiptViewModel viewModel)
                {
                    viewModel.RefreshCommand.Execute(null);
                }
            }

            SaveCommand.CanRun = true;
        }

        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            await Navigation.PopAsync();
            CancelCommand.CanRun = true;
        }
    }
}
