using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A type of asset (headsets, controllers) lent to users.
    /// </summary>
    [Serializable]
    public class AssetType : EntityBase
    {
        public string Name { get; set; }
        public ISet<Asset> Assets { get; set; } = new HashSet<Asset>();
    }

    /// <summary>
    /// An asset lent to users.
    /// </summary>
    [Serializable]
    public class Asset : EntityBase
    {
        public int AssetTypeId { get; set; }
        public int Number { get; set; }
        public string Tag { get; set; }
        public string Barcode { get; set; }
        public string SerialNumber { get; set; }
        public string SmartCardUID { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// The lending of an asset to a user: checked out when created, checked in when it ends.
    /// </summary>
    [Serializable]
    public class AssetTransaction : EntityBase
    {
        public int AssetId { get; set; }
        public Asset Asset { get; set; }
        public int AssetTypeId { get; set; }
        public string AssetTypeName { get; set; }
        public int UserId { get; set; }
        public int? CreatedById { get; set; }
        public DateTime CreatedTime { get; set; }
        public int? CheckedInById { get; set; }
        public DateTime? CheckInTime { get; set; }
        public bool IsActive { get; set; }
    }
}
