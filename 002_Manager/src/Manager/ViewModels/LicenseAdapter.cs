/*
 * Wraps a validatable proxy in a tree node that holds it as its single child and mirrors its error
 * state. AdapterBase subscribes to the proxy's PropertyChanged to relay HasSelfErrors, reports the
 * proxy's HasSelfErrors as its own, and validates the proxy after its own base validation. The
 * three subclasses differ only in the proxy type they accept, and each keeps that proxy's Id as
 * ItemId.
 */
using System;

using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using IntegrationLib;

namespace Manager.ViewModels
{
    public class AdapterBase : TreeItemViewModelObservableItemList, IItemAdapter
    {
        public AdapterBase(ValidateViewModelBase<IView> item)
            : base("Adapter", false, null)
        {

            // Checked before the subscription below, which would otherwise throw on a null item.
            if(item == null)
            {
                throw new ArgumentNullException("item");
            }
            this.CanRearrange = true;

            // The proxy's event now holds a reference to this adapter, and nothing in this class
            // unsubscribes.
            item.PropertyChanged += OnProxyItemPropertyChanged;

            IsTrackingModifications = true;

            Item = item;

            Add(item);
        }

        /// <summary>
        /// Only HasSelfErrors is relayed, because this adapter's HasSelfErrors is read straight
        /// from the item.
        /// </summary>
        void OnProxyItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasSelfErrors")
                RaisePropertyChanged(e.PropertyName);
        }

        public ValidateViewModelBase<IView> Item { get; protected set; }

        public override bool HasSelfErrors
        {
            get
            {
                return Item.HasSelfErrors;
            }
        }

        /// <summary>
        /// The base result is discarded; only the wrapped item's Validate decides the return value.
        /// </summary>
        public override bool Validate()
        {
            base.Validate();

            return Item.Validate();
        }
    }

    public class PersonalFileAdapter : AdapterBase, IProxyAdapterItemId, IItemAdapter, IRemoveableItem
    {
        public PersonalFileAdapter(PersonalFileProxy proxy)
            : base(proxy)
        {
            // Snapshot of the Id at construction; a later change to proxy.Id isn't reflected here.
            ItemId = proxy.Id;
        }
        public int ItemId
        {
            get;
            set;
        }
    }

    public class DeploymentAdapter : AdapterBase, IProxyAdapterItemId, IItemAdapter, IRemoveableItem
    {
        public DeploymentAdapter(DeploymentProxy proxy)
            : base(proxy)
        {
            ItemId = proxy.Id;
        }
        public int ItemId
        {
            get;
            set;
        }
    }
    public class LicenseAdapter : AdapterBase, IProxyAdapterItemId, IItemAdapter, IRemoveableItem
    {
        public LicenseAdapter(LicenseProxy proxy)
            : base(proxy)
        {
            ItemId = proxy.Id;
        }
        public int ItemId
        {
            get;
            set;
        }
    }
    
}
