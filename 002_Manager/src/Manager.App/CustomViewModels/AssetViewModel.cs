/*
 * An editable row for one asset, mirroring the Asset entity field by field. FromSource copies an
 * entity in, and ToSource builds a new Asset from the current values. Most setters validate, and
 * the text fields are limited to 255 characters. Number is a plain auto-property, set when
 * AssetListViewModel creates a row and copied during conversion. SmartCardUID is written by the
 * scan command in AssetTypeEditViewModel and set to null by its clear command.
 */
using System;
using SharedLib.ViewModels;
using Welvinex.DAL.Entities;
using SharedLib;
using System.Windows;
using SkinInterfaces;

namespace Manager.ViewModels
{
    public class AssetViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Asset>
    {
        public AssetViewModel() { }

        public AssetViewModel(Asset asset)
        {
            // A null asset throws ArgumentNullException through FromSource.
            FromSource(asset);
        }

        int id;
        public int Id { get { return id; } set { SetPropertyAndValidate(ref id, value); } }

        int asssetTypeId;

        public int AssetTypeId { get { return asssetTypeId; } set { SetPropertyAndValidate(ref asssetTypeId, value); } }

        /// <summary>
        /// There is no SetProperty call here, so changing Number raises no change notification and
        /// no validation.
        /// </summary>
        public int Number { get; set; }

        string tag;

        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public string Tag { get { return tag; } set { SetPropertyAndValidate(ref tag, value); } }

        string smartCardUid;

        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public string SmartCardUID {
            get { return smartCardUid; }
            set { SetPropertyAndValidate(ref smartCardUid, value); }
        }

        string barcode;

        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public string Barcode { get { return barcode; } set { SetPropertyAndValidate(ref barcode, value); } }

        string serialNumber;
        [System.ComponentModel.DataAnnotations.StringLength(255)]
        public string SerialNumber { get { return serialNumber; } set { SetPropertyAndValidate(ref serialNumber, value); } }

        bool isEnabled;
        public bool IsEnabled { get { return isEnabled; } set { SetPropertyAndValidate(ref isEnabled, value); } }

        public void FromSource(Asset source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            Id = source.Id;
            AssetTypeId = source.AssetTypeId;
            Number = source.Number;
            Tag = source.Tag;
            SmartCardUID = source.SmartCardUID;
            Barcode = source.Barcode;
            SerialNumber = source.SerialNumber;
            IsEnabled = source.IsEnabled;
        }

        public Asset ToSource()
        {
            // Each call returns a new entity, so changes to it do not flow back into this view
            // model.
            var result = new Asset();
            result.Id = Id;
            result.AssetTypeId = AssetTypeId;
            result.Number = Number;
            result.Tag = Tag;
            result.SmartCardUID = SmartCardUID;
            result.Barcode = Barcode;
            result.SerialNumber = SerialNumber;
            result.IsEnabled = IsEnabled;

            return result;
        }
    }
}
