namespace POSDeviceService
{
    public abstract partial class POSDeviceBase
    {
        #region Device operations

        /// <summary>
        /// Открыть устройство.
        /// </summary>
        protected abstract void OnDeviceOpen();

        /// <summary>
        /// Закрыть устройство.
        /// </summary>
        protected abstract void OnDeviceClose();

        /// <summary>
        /// Монопольно захватить устройство.
        /// </summary>
        /// <param name="timeout">Время ожидания захвата в миллисекундах.</param>
        protected abstract void OnDeviceClaim(int timeout);

        /// <summary>
        /// Освободить захваченное устройство.
        /// </summary>
        protected abstract void OnDeviceRelease();

        #endregion
    }
}
