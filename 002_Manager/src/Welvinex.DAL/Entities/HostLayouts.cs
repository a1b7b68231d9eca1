using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A named layout of the hosts on the graphical hosts view.
    /// </summary>
    [Serializable]
    public class HostLayoutGroup : EntityBase
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public ISet<HostLayoutGroupLayout> Layouts { get; set; } = new HashSet<HostLayoutGroupLayout>();
    }

    /// <summary>
    /// Place and size of one host in a layout group.
    /// </summary>
    [Serializable]
    public class HostLayoutGroupLayout : EntityBase
    {
        public int HostLayoutGroupId { get; set; }
        public HostLayoutGroup HostLayoutGroup { get; set; }
        public int HostId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>
        /// Resets the layout to its defaults: shown, at the origin, with no size.
        /// </summary>
        public void SetDefaultValues()
        {
            X = 0;
            Y = 0;
            Width = 0;
            Height = 0;
            IsHidden = false;
        }
    }

    /// <summary>
    /// The background image of a layout group.
    /// </summary>
    [Serializable]
    public class HostLayoutGroupImage : EntityBase
    {
        public byte[] Image { get; set; }
    }
}
