namespace Manager.ViewModels
{
    using System;
    using Welvinex.DAL.Entities;
    using SharedLib;

    /// <summary>Icon view model.</summary>
    /// <seealso cref="SharedLib.PropertyChangedBase" />
    public class IconViewModel : PropertyChangedBase, ISourceConverter<Icon>
    {
        #region Fields

        private int id;
        /// <summary>
        /// The array is held by reference: FromSource and ToSource pass the same array along and
        /// never copy it.
        /// </summary>
        private byte[] image;

        #endregion

        /// <summary>Initializes a new instance of the <see cref="IconViewModel"/> class.</summary>
        /// <param name="icon">The icon.</param>
        public IconViewModel(Icon icon)
        {
            // An icon is required; a null argument throws ArgumentNullException from FromSource.
            this.FromSource(icon);
        }

        #region Public Properties

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        /// <summary>Gets or sets the image.</summary>
        /// <value>The image.</value>
        public byte[] Image
        {
            get
            {
                return image;
            }

            set
            {
                SetProperty(ref image, value);
            }
        }

        #endregion

        /// <summary>Sources the specified source.</summary>
        /// <param name="source">The source.</param>
        /// <exception cref="ArgumentNullException">source</exception>
        public void FromSource(Icon source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.Id = source.Id;
            this.Image = source.Image;
        }

        /// <summary>Converts the instance to source.</summary>
        /// <returns>Icon.</returns>
        public Icon ToSource()
        {
            // The new Icon shares this instance's Image array, so changes to the array contents
            // show in both.
            return new Icon { Id = this.Id, Image = this.Image };
        }
    }
}
