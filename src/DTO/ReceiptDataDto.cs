/*
 * Defines receipt records for binding and transport. Each receipt derives from BindableBase and
 * keeps a selection flag that is set through SetProperty. Receipts can be grouped under a name in
 * an observable collection. A list response wraps a set of receipts together with a more-results
 * flag and a total count.
 */
using EvroRa.Common;
using EvroRa.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvroRa.DTO
{
    public class ReceiptDataDtoGroup : ObservableCollection<ReceiptDataDto>
    {
        public string Name { get; private set; }

        /// <summary>
        /// The ObservableCollection constructor copies the given items into the group, so later
        /// changes to the passed collection do not show up here.
        /// </summary>
        public ReceiptDataDtoGroup(string name, ObservableCollection<ReceiptDataDto> receipts) : base(receipts)
        {
            Name = name;
        }
    }

    public class ReceiptDataDto : BindableBase
    {
        public string Id { get; set; }

        [JsonIgnore]
        private bool _isSelected;

        public DateTimeOffset UploadDate { get; set; }
        public string FileSource { get; set; }
        public string FileName { get; set; }

        public List<string> Claims { get; set; }

        public ReceiptServiceDto Service { get; set; }

        public FileType FileType { get; set; }

        /// <summary>
        /// The file of a receipt being uploaded, as base64; the server sends none back.
        /// </summary>
        public string Bytes { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    public class ReceiptListResponseDTO : BaseDto
    {
        public bool HaveMore { get; set; }
        public int TotalResults { get; set; }

        public List<ReceiptDataDto> Data { get; set; }
    }

    public class ReceiptServiceDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
