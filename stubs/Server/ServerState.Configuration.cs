// Stand-in of the Welvinex server: what the configuration's sections save (products, taxes, currencies and the others).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SharedLib.Commands;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Handlers

        private void AddConfigurationHandlers()
        {
            // A server starts with the deposit's tax settings, which the taxes section saves with its taxes.
            Add(typeof(Setting), new Setting { Key = Setting.VariableKeys.DEPOSIT_VAT_RATE, Value = ((int)VatRates.None).ToString() });
            Add(typeof(Setting), new Setting { Key = Setting.VariableKeys.DEPOIST_ADVANCE_PAYMENT_TYPE, Value = ((int)AdvancePaymentTypes.FullPrepayment).ToString() });

            // Products of every kind are kept under their base type; their events name their own type.
            On(ManagerToServiceOpType.ProductGet, (manager, args) => args.FirstOrDefault() is int id
                ? Find<ProductBase>(id)
                : (object)Where(All<ProductBase>(), Arg<IEnumerable<Filter>>(args, 0)).ToList());
            On(ManagerToServiceOpType.ProductGetBasic, (manager, args) => Where(All<ProductBase>(), Arg<IEnumerable<Filter>>(args, 0)).ToList());
            On(ManagerToServiceOpType.ProductAdd, (manager, args) => ProductChanged((ProductBase)Add(typeof(ProductBase), args[0]), EntityEventType.Added));
            On(ManagerToServiceOpType.ProductUpdate, (manager, args) =>
            {
                var product = (ProductBase)args[0];
                Get<ProductBase>(product.Id);
                Items(typeof(ProductBase))[product.Id] = product;
                return ProductChanged(product, EntityEventType.Updated);
            });
            // The basic update changes the product's own values and keeps its taxes, prices, periods and the other parts.
            On(ManagerToServiceOpType.ProductUpdateBasic, (manager, args) =>
            {
                var product = Get<ProductBase>(IdOf(args[0]));
                foreach (var property in product.GetType().GetProperties().Where(x => x.CanWrite && (x.PropertyType.IsValueType || x.PropertyType == typeof(string))))
                {
                    property.SetValue(product, property.GetValue(args[0]));
                }

                return ProductChanged(product, EntityEventType.Updated);
            });
            On(ManagerToServiceOpType.ProductGroupRemove, (manager, args) =>
            {
                var id = (int)args[0];
                if (All<ProductBase>().Any(x => x.ProductGroupId == id && !x.IsDeleted))
                {
                    throw new InvalidOperationException($"The product group {id} still holds products.");
                }

                return GenericRemove(typeof(ProductGroup), id);
            });

            // Taxes, currencies and environment variables are saved as the whole list: those left out of it are removed.
            On(ManagerToServiceOpType.TaxUpdate, (manager, args) => UpdateSet(typeof(Tax), (IEnumerable)args[0]));
            On(ManagerToServiceOpType.MonetaryUnitUpdate, (manager, args) => UpdateSet(typeof(MonetaryUnit), (IEnumerable)args[0]));
            On(ManagerToServiceOpType.VariableUpdate, (manager, args) => UpdateSet(typeof(Variable), (IEnumerable)args[0]));

            // An operator's password is kept as the credential its log in checks; its permissions are the claims of its next log in.
            On(ManagerToServiceOpType.UserOperatorCreate, (manager, args) => SaveOperator((UserOperator)args[0], EntityEventType.Added));
            On(ManagerToServiceOpType.UserOperatorUpdate, (manager, args) => SaveOperator((UserOperator)args[0], EntityEventType.Updated));
            // The hosts of a removed host group are left without a group.
            On(ManagerToServiceOpType.HostGroupRemove, (manager, args) =>
            {
                foreach (var host in All<Host>().Where(x => x.HostGroupId == (int)args[0]))
                {
                    host.HostGroupId = null;
                    Changed(typeof(Host), EntityEventType.Updated, host);
                }

                return GenericRemove(typeof(HostGroup), (int)args[0]);
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// Stores the added or changed operator without the credential it carries; a credential with a password replaces the
        /// operator's one. The permissions it gains or loses are pushed as permission events.
        /// </summary>
        private object SaveOperator(UserOperator user, EntityEventType eventType)
        {
            var credential = user.UserCredential;
            user.UserCredential = null;
            var stored = new List<UserPermission>();
            if (eventType == EntityEventType.Added)
            {
                Add(typeof(UserOperator), user);
            }
            else
            {
                stored.AddRange(Get<UserOperator>(user.Id).Permissions);
                Items(typeof(UserOperator))[user.Id] = user;
            }

            if (credential?.Password != null)
            {
                credentials[user.Id] = new UserCredential { Id = user.Id, Salt = credential.Salt, Password = credential.Password };
            }

            foreach (var permission in user.Permissions)
            {
                permission.UserId = user.Id;
            }

            Changed(typeof(UserOperator), eventType, user);
            Func<IEnumerable<UserPermission>, IEnumerable<UserPermission>, object[]> except = (x, y) => x.Where(a => !y.Any(b => a.Type == b.Type && a.Value == b.Value)).ToArray();
            var added = except(user.Permissions, stored);
            var removed = except(stored, user.Permissions);
            if (added.Length > 0)
            {
                Changed(typeof(UserPermission), EntityEventType.Added, added);
            }

            if (removed.Length > 0)
            {
                Changed(typeof(UserPermission), EntityEventType.Removed, removed);
            }

            return user;
        }

        private ProductBase ProductChanged(ProductBase product, EntityEventType eventType)
        {
            Changed(product.GetType(), eventType, product);
            return product;
        }

        /// <summary>
        /// Adds and updates the items of the set and removes the stored items of the type that it leaves out.
        /// </summary>
        private object UpdateSet(Type type, IEnumerable set)
        {
            var result = (IList)GenericUpdate(type, set);
            var kept = result.Cast<object>().Select(IdOf).ToList();
            foreach (var id in Items(type).Keys.Except(kept).ToList())
            {
                GenericRemove(type, id);
            }

            return result;
        }

        #endregion
    }
}
