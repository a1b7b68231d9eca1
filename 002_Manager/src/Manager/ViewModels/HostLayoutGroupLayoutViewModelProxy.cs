namespace Manager.ViewModels
{
    using System.ComponentModel.Composition;
    using SharedLib;
    using SharedLib.ViewModels;

    /// <summary>Host layout group layout view model proxy.</summary>
    /// <seealso cref="SharedLib.ViewModels.ValidateViewModelBase{SharedLib.Views.IView}" />
    /// <seealso cref="SharedLib.ISourceConverter{Welvinex.DAL.Entities.HostLayoutGroupLayout}" />
    /// <seealso cref="SharedLib.ICheckable" />
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostLayoutGroupLayoutViewModelProxy : ValidateViewModelBase<SharedLib.Views.IView>,
        ISourceConverter<Welvinex.DAL.Entities.HostLayoutGroupLayout>, ICheckable
    {
        /// <summary>
        /// Only Id, IsHidden and IsHostDeleted go through SetProperty. X, Y, Width, Height and the
        /// other auto-properties raise no change notification when they are set.
        /// </summary>
        private bool isHidden;

        private int id;

        private bool isHostDeleted;

        /// <summary>Initializes a new instance of the <see cref="HostLayoutGroupLayoutViewModelProxy"/> class.</summary>
        [ImportingConstructor]
        public HostLayoutGroupLayoutViewModelProxy()
        {
        }

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetProperty(ref this.id, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is hidden.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is hidden; otherwise, <c>false</c>.
        /// </value>
        public bool IsHidden
        {
            get
            {
                return this.isHidden;
            }

            set
            {
                this.SetProperty(ref this.isHidden, value);
            }
        }

        /// <summary>Gets or sets the X.</summary>
        /// <value>The X.</value>
        public int X { get; set; }

        /// <summary>Gets or sets the Y.</summary>
        /// <value>The Y.</value>
        public int Y { get; set; }

        /// <summary>Gets or sets the width.</summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>Gets or sets the height.</summary>
        /// <value>The height.</value>
        public int Height { get; set; }

        /// <summary>Gets or sets the host layout group identifier.</summary>
        /// <value>The host layout group identifier.</value>
        public int HostLayoutGroupId { get; set; }

        /// <summary>Gets or sets the name of the host.</summary>
        /// <value>The name of the host.</value>
        [IgnorePropertyModification]
        public string HostName { get; set; }

        /// <summary>Gets or sets the name of the host group.</summary>
        /// <value>The name of the host group.</value>
        [IgnorePropertyModification]
        public string HostGroupName { get; set; }

        /// <summary>Gets or sets the host identifier.</summary>
        /// <value>The host identifier.</value>
        public int HostId { get; set; }

        /// <summary>Gets or sets the host number.</summary>
        /// <value>The host number.</value>
        [IgnorePropertyModification]
        public int HostNumber { get; set; }

        /// <summary>Gets or sets the host group identifier.</summary>
        /// <value>The host group identifier.</value>
        public int? HostGroupId { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is host deleted.</summary>
        /// <value>
        /// <c>true</c> if this instance is host deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsHostDeleted
        {
            get
            {
                return this.isHostDeleted;
            }

            set
            {
                this.SetProperty(ref this.isHostDeleted, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        [IgnorePropertyModification]
        public bool IsChecked
        {
            get
            {
                // IsChecked has no state of its own: checking the item hides it and unchecking
                // shows it again.
                return this.IsHidden;
            }

            set
            {
                this.IsHidden = value;
            }
        }

        /// <summary>
        /// Converts the to source.
        /// </summary>
        /// <returns>Welvinex.DAL.Entities.HostLayoutGroupLayout.</returns>
        public Welvinex.DAL.Entities.HostLayoutGroupLayout ToSource()
        {
            // Only the eight stored columns are copied. HostName, HostGroupName, HostNumber,
            // HostGroupId and IsHostDeleted are display values and never reach the entity.
            var hostLayoutGroupLayout = new Welvinex.DAL.Entities.HostLayoutGroupLayout
                                            {
                                                Id = this.Id,
                                                Height = this.Height,
                                                Width = this.Width,
                                                Y = this.Y,
                                                X = this.X,
                                                HostLayoutGroupId = this.HostLayoutGroupId,
                                                HostId = this.HostId,
                                                IsHidden = this.IsHidden
                                            };

            return hostLayoutGroupLayout;
        }

        /// <summary>Froms the source.</summary>
        /// <param name="source">The source.</param>
        public void FromSource(Welvinex.DAL.Entities.HostLayoutGroupLayout source)
        {
            // This is the inverse of ToSource for the same eight fields. The display-only
            // properties keep their old values, so the caller must fill them separately. A null
            // source throws on the first access.
            this.Id = source.Id;
            this.HostId = source.HostId;
            this.HostLayoutGroupId = source.HostLayoutGroupId;
            this.X = source.X;
            this.Y = source.Y;
            this.Width = source.Width;
            this.Height = source.Height;
            this.IsHidden = source.IsHidden;
        }
    }
}
