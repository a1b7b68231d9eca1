// Stand-in of the Welvinex server: the data it holds, kept in memory, and the table of the operations it answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using SharedLib.Commands;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

namespace Welvinex.Server.StandIn
{
    /// <summary>
    /// Everything the stand-in holds and the handlers of the Manager's operations.
    /// <para>Entities are kept in one store keyed by type. An operation named <c>&lt;Entity&gt;&lt;Verb&gt;</c> (Get, Add,
    /// Update, Remove, Create, Delete, with the older Entity/All/Basic endings) whose entity names a type of
    /// <c>Welvinex.DAL.Entities</c>, or a web API model, is answered by the generic store operations; the others have
    /// their own handler in the table. Callers lock the instance around <see cref="Run"/>.</para>
    /// </summary>
    public sealed partial class ServerState
    {
        #region Types

        /// <summary>
        /// Answers an operation from its parameters (the operation type left out); an array result is sent as several
        /// results, anything else as one.
        /// </summary>
        private delegate object Handler(ServerDispatcher manager, object[] args);

        #endregion

        #region Fields

        private static readonly Regex GENERIC_NAME = new Regex("^(Rep)?(?<entity>[A-Z][A-Za-z]*?)(?<verb>Get|GetAll|GetBasic|GetEntity|Add|AddEntity|Create|Update|UpdateBasic|UpdateEntity|Remove|RemoveEntity|Delete)$");

        /// <summary>
        /// The adds that return the new id instead of the entity.
        /// </summary>
        private static readonly ManagerToServiceOpType[] ADD_RETURNS_ID = { ManagerToServiceOpType.AppCategoryAddEntity, ManagerToServiceOpType.AppEnterpriseAddEntity };

        private readonly ServerHost server;
        private readonly Dictionary<Type, Dictionary<int, object>> store = new Dictionary<Type, Dictionary<int, object>>();
        private readonly Dictionary<ManagerToServiceOpType, Handler> handlers = new Dictionary<ManagerToServiceOpType, Handler>();
        private int lastId;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the state with the operators of the settings as its first users.
        /// </summary>
        public ServerState(ServerHost host, IEnumerable<OperatorAccount> operators)
        {
            server = host;

            foreach (var account in operators)
            {
                var user = new UserOperator { Username = account.Username };
                foreach (var permission in account.Permissions.Select(x => x.Split(':')))
                {
                    user.Permissions.Add(new UserPermission { Type = permission[0], Value = permission[1] });
                }

                SetPassword(IdOf(Add(typeof(UserOperator), user)), account.Password);
            }

            AddHostHandlers();
            AddUserHandlers();
            AddSaleHandlers();
            AddShiftHandlers();
            AddOtherHandlers();
            AddReservationHandlers();
            AddAssetHandlers();
            AddAppHandlers();
            AddConfigurationHandlers();
            AddReportHandlers();

            foreach (ManagerToServiceOpType type in Enum.GetValues(typeof(ManagerToServiceOpType)))
            {
                if (!handlers.ContainsKey(type) && TryCreateGenericHandler(type, out var handler))
                {
                    handlers[type] = handler;
                }
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Gets a value that indicates whether the stand-in answers the operation.
        /// </summary>
        public bool Handles(ManagerToServiceOpType type)
        {
            return handlers.ContainsKey(type);
        }

        /// <summary>
        /// Runs the operation for the Manager; returns its result.
        /// </summary>
        public object Run(ManagerToServiceOpType type, ServerDispatcher manager, object[] args)
        {
            try
            {
                return handlers[type](manager, args);
            }
            catch (Exception ex)
            {
                Record(LogCategories.Operation, SharedLib.EventTypes.Warning, $"{type} of {manager.Operator?.Username} refused: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Gets the operator with the user name when it is not disabled and the password is right, else null.
        /// </summary>
        public UserOperator Authenticate(string username, string password)
        {
            var user = All<UserOperator>().FirstOrDefault(x => string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase));
            var credential = user == null ? null : credentials.TryGetValue(user.Id, out var stored) ? stored : null;
            var valid = credential != null && !user.IsDisabled && PasswordHasher.IsValidPassword(password, credential.Salt, credential.Password);
            Record(LogCategories.Authentication, valid ? SharedLib.EventTypes.Information : SharedLib.EventTypes.Warning, valid ? $"{username} logged in." : $"Log in of {username} refused.");
            return valid ? user : null;
        }

        private void On(ManagerToServiceOpType type, Handler handler)
        {
            handlers.Add(type, handler);
        }

        private static T Arg<T>(object[] args, int index)
        {
            return index < args.Length && args[index] is T value ? value : default(T);
        }

        #endregion

        #region Store

        private Dictionary<int, object> Items(Type type)
        {
            if (!store.TryGetValue(type, out var items))
            {
                store[type] = items = new Dictionary<int, object>();
            }

            return items;
        }

        private IEnumerable<T> All<T>()
        {
            return Items(typeof(T)).Values.Cast<T>();
        }

        private T Find<T>(int id) where T : class
        {
            return Items(typeof(T)).TryGetValue(id, out var item) ? (T)item : null;
        }

        /// <summary>
        /// Gets the stored item of the type with the id; a missing one is refused.
        /// </summary>
        private T Get<T>(int id) where T : class
        {
            return Find<T>(id) ?? throw new KeyNotFoundException($"No {typeof(T).Name} has the id {id}.");
        }

        /// <summary>
        /// Stores the item with a new id and, when it has one, its creation time.
        /// </summary>
        private object Add(Type type, object item)
        {
            var id = ++lastId;
            item.GetType().GetProperty(nameof(EntityBase.Id)).SetValue(item, id);
            var created = item.GetType().GetProperty(nameof(UserMember.CreatedTime));
            if (created != null && created.PropertyType == typeof(DateTime) && (DateTime)created.GetValue(item) == default(DateTime))
            {
                created.SetValue(item, DateTime.Now);
            }

            Items(type)[id] = item;
            return item;
        }

        private static int IdOf(object item)
        {
            return (int)item.GetType().GetProperty(nameof(EntityBase.Id)).GetValue(item);
        }

        private static IList ListOf(Type type, IEnumerable items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var item in items)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Sends the Managers the entity event of a change of stored entities of the type.
        /// </summary>
        private void Changed(Type type, EntityEventType eventType, params object[] items)
        {
            if (typeof(EntityBase).IsAssignableFrom(type))
            {
                // The users list reads the addition or change of a user group as its replacement.
                eventType = type == typeof(UserGroup) && eventType != EntityEventType.Removed ? EntityEventType.Replaced : eventType;
                Record(LogCategories.General, SharedLib.EventTypes.Information, $"{type.Name} {eventType}.");
                var removed = eventType == EntityEventType.Removed ? items : new object[0];
                var added = eventType == EntityEventType.Removed ? new object[0] : items;
                server.Push((EventArgs)Activator.CreateInstance(typeof(EntityEventArgs<>).MakeGenericType(type), eventType, ListOf(type, added), ListOf(type, removed)));
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Keeps the items that pass every filter; a filter on a property the item lacks never passes.
        /// </summary>
        private static IEnumerable<T> Where<T>(IEnumerable<T> items, IEnumerable<Filter> filters)
        {
            var result = items.Where(item => filters == null || filters.All(filter => Passes(item, filter)));
            var take = (filters as FilterSet)?.Take;
            return take.HasValue ? result.Take(take.Value) : result;
        }

        private static bool Passes(object item, Filter filter)
        {
            var property = item.GetType().GetProperty(filter.PropertyName);
            if (property == null)
            {
                return false;
            }

            var compared = Compare(property.GetValue(item), filter.Value);
            switch (filter.Operation)
            {
                case Op.NotEquals:
                    return compared != 0;
                case Op.GreaterOrEqual:
                    return compared >= 0;
                case Op.LessOrEqual:
                    return compared <= 0;
                default:
                    return compared == 0;
            }
        }

        /// <summary>
        /// Compares a stored value with a filter value converted to its type; null when either is null and not both.
        /// </summary>
        private static int? Compare(object stored, object value)
        {
            if (stored == null || value == null)
            {
                return stored == value ? 0 : (int?)null;
            }

            var type = stored.GetType();
            var converted = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return ((IComparable)stored).CompareTo(converted);
        }

        /// <summary>
        /// Keeps the items whose properties equal the set properties of a web API filter that the item type has, at most its
        /// page limit.
        /// </summary>
        private static IEnumerable<object> Where(Type type, IEnumerable<object> items, object webFilter)
        {
            var conditions = webFilter.GetType().GetProperties()
                .Where(p => type.GetProperty(p.Name) != null && p.GetValue(webFilter) != null)
                .Select(p => new Filter(p.Name, p.GetValue(webFilter)))
                .ToList();
            var result = Where(items, conditions);
            var limit = (webFilter.GetType().GetProperty(nameof(DevicesFilter.Pagination))?.GetValue(webFilter) as ModelFilterPagination)?.Limit ?? 0;
            return limit > 0 ? result.Take(limit) : result;
        }

        #endregion

        #region Generic operations

        /// <summary>
        /// Creates the handler of an operation named after a stored entity or web API model and a verb.
        /// </summary>
        private bool TryCreateGenericHandler(ManagerToServiceOpType type, out Handler handler)
        {
            handler = null;
            var match = GENERIC_NAME.Match(type.ToString());
            if (!match.Success)
            {
                return false;
            }

            var name = match.Groups["entity"].Value;
            var entityType = typeof(ModelFilterPagination).Assembly.GetType($"Welvinex.Web.Api.Models.{name}Model")
                ?? typeof(EntityBase).Assembly.GetType($"Welvinex.DAL.Entities.{(name == "User" ? nameof(UserMember) : name)}")
                ?? typeof(EntityBase).Assembly.GetType($"Welvinex.DAL.Entities.{name}Base");
            if (entityType == null)
            {
                return false;
            }

            var isModel = entityType.Namespace == typeof(ModelFilterPagination).Namespace;
            switch (match.Groups["verb"].Value)
            {
                case "Add":
                case "AddEntity":
                case "Create":
                    var returnsId = ADD_RETURNS_ID.Contains(type);
                    handler = (manager, args) => GenericAdd(entityType, args[0], isModel, returnsId);
                    break;
                case "Update":
                case "UpdateBasic":
                case "UpdateEntity":
                    handler = (manager, args) => GenericUpdate(entityType, args[0]);
                    break;
                case "Remove":
                case "RemoveEntity":
                case "Delete":
                    handler = (manager, args) => GenericRemove(entityType, (int)args[0]);
                    break;
                default:
                    handler = (manager, args) => GenericGet(entityType, args.FirstOrDefault(), isModel);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Gets the stored items: all of them, the one with an id, those that pass the filters, or a page of those that pass
        /// a web API filter.
        /// </summary>
        private object GenericGet(Type type, object argument, bool isModel)
        {
            var items = Items(type).Values;
            switch (argument)
            {
                case int id:
                    return items.FirstOrDefault(item => IdOf(item) == id);
                case IEnumerable<Filter> filters:
                    return ListOf(type, Where(items, filters));
            }

            if (!isModel)
            {
                return ListOf(type, items);
            }

            var page = Activator.CreateInstance(typeof(PagedList<>).MakeGenericType(type));
            page.GetType().GetProperty(nameof(PagedList<object>.Data)).SetValue(page, ListOf(type, argument == null ? items : Where(type, items, argument)));
            return page;
        }

        private object GenericAdd(Type type, object item, bool isModel, bool returnsId)
        {
            if (isModel)
            {
                item = CopyProperties(item, Activator.CreateInstance(type));
            }

            Add(type, item);
            Changed(type, EntityEventType.Added, item);
            return returnsId ? IdOf(item) : item;
        }

        /// <summary>
        /// Replaces the stored item with the given one, or copies a web API model's values onto it; a set of items is added
        /// or updated item by item.
        /// </summary>
        private object GenericUpdate(Type type, object item)
        {
            if (item is IEnumerable set)
            {
                return ListOf(type, set.Cast<object>().Select(x => IdOf(x) == 0 ? GenericAdd(type, x, false, false) : GenericUpdate(type, x)).ToList());
            }

            var id = IdOf(item);
            var items = Items(type);
            if (!items.TryGetValue(id, out var stored))
            {
                throw new KeyNotFoundException($"No {type.Name} has the id {id}.");
            }

            if (type.Namespace == typeof(ModelFilterPagination).Namespace)
            {
                return CopyProperties(item, stored);
            }

            items[id] = item;
            Changed(type, EntityEventType.Updated, item);
            return item;
        }

        private object GenericRemove(Type type, int id)
        {
            var items = Items(type);
            if (items.TryGetValue(id, out var removed))
            {
                items.Remove(id);
                Changed(type, EntityEventType.Removed, removed);
            }

            return null;
        }

        /// <summary>
        /// Copies the values of the source's properties onto the target's properties of the same name and type.
        /// </summary>
        private static object CopyProperties(object source, object target)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                var targetProperty = target.GetType().GetProperty(property.Name);
                if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    targetProperty.SetValue(target, property.GetValue(source));
                }
            }

            return target;
        }

        #endregion
    }
}
