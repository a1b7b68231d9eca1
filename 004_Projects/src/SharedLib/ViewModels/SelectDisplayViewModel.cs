namespace SharedLib.ViewModels
{
    /// <summary>
    /// Value with the text that displays it.
    /// </summary>
    public class SelectDisplayViewModel<TValue, TDisplay> : PropertyChangedBase
    {
        private TValue value;
        private TDisplay displayValue;

        public SelectDisplayViewModel()
        {
        }

        public SelectDisplayViewModel(TValue value, TDisplay displayValue)
        {
            this.value = value;
            this.displayValue = displayValue;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public TValue Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        /// <summary>
        /// Gets or sets the displayed value.
        /// </summary>
        public TDisplay DisplayValue
        {
            get => displayValue;
            set => SetProperty(ref displayValue, value);
        }
    }

    /// <summary>
    /// Value with the text that displays it.
    /// </summary>
    public class SelectDisplayViewModel<TValue> : SelectDisplayViewModel<TValue, string>
    {
        public SelectDisplayViewModel()
        {
        }

        public SelectDisplayViewModel(TValue value, string displayValue) : base(value, displayValue)
        {
        }
    }

    /// <summary>
    /// Value with the text that displays it and the entity it stands for.
    /// </summary>
    public class SelectDisplayViewModel<TValue, TDisplay, TEntity> : SelectDisplayViewModel<TValue, TDisplay>
    {
        public SelectDisplayViewModel(TValue value, TDisplay displayValue, TEntity entity) : base(value, displayValue)
        {
            Entity = entity;
        }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        public TEntity Entity { get; }
    }
}
