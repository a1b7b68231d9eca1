using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Security.Claims;
using System.Threading;

namespace SkinInterfaces
{
    /// <summary>
    /// Command that runs only when the current principal holds the claims its execute handler demands
    /// with <c>ClaimsPrincipalPermission(SecurityAction.Demand, Resource = ..., Operation = ...)</c>.
    /// </summary>
    /// <remarks>
    /// A demanded claim is held when the principal has a claim whose type is the resource and whose value is the operation.
    /// </remarks>
    public class ClaimAwareCommand<TCanExecuteParameter, TExecuteParameter> : SimpleCommand<TCanExecuteParameter, TExecuteParameter>
    {
        #region Fields

        private const string PERMISSION_ATTRIBUTE = "System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute";

        /// <summary>
        /// Demanded claims (resource, operation) by handler method.
        /// </summary>
        private static readonly ConcurrentDictionary<MethodInfo, KeyValuePair<string, string>[]> DEMANDS =
            new ConcurrentDictionary<MethodInfo, KeyValuePair<string, string>[]>();

        private KeyValuePair<string, string>[] demands;

        #endregion

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="canExecute">Returns whether the command can execute; null means it always can.</param>
        /// <param name="execute">Executes the command; its claim demands decide who may run it.</param>
        public ClaimAwareCommand(Func<TCanExecuteParameter, bool> canExecute, Action<TExecuteParameter> execute)
            : base(canExecute, execute)
        {
        }

        #region Functions

        /// <summary>
        /// Returns whether the current principal holds the demanded claims and the handler allows execution.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return HoldsClaims() && base.CanExecute(parameter);
        }

        /// <summary>
        /// Executes the command when the current principal holds the demanded claims.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (HoldsClaims())
                base.Execute(parameter);
        }

        private bool HoldsClaims()
        {
            if (demands == null)
                demands = ExecuteHandler == null ? new KeyValuePair<string, string>[0] : DEMANDS.GetOrAdd(ExecuteHandler.Method, ReadDemands);

            if (demands.Length == 0)
                return true;

            return Thread.CurrentPrincipal is ClaimsPrincipal principal && demands.All(demand => principal.HasClaim(demand.Key, demand.Value));
        }

        /// <summary>
        /// Reads the claims demanded by the declarative security of the method.
        /// </summary>
        private static KeyValuePair<string, string>[] ReadDemands(MethodInfo method)
        {
            var result = new List<KeyValuePair<string, string>>();
            if ((method.Attributes & MethodAttributes.HasSecurity) == 0 || !File.Exists(method.Module.FullyQualifiedName))
                return result.ToArray();

            using (var stream = File.OpenRead(method.Module.FullyQualifiedName))
            using (var peReader = new PEReader(stream))
            {
                var reader = peReader.GetMetadataReader();
                var definition = reader.GetMethodDefinition((MethodDefinitionHandle)MetadataTokens.EntityHandle(method.MetadataToken));
                foreach (var handle in definition.GetDeclarativeSecurityAttributes())
                {
                    var attribute = reader.GetDeclarativeSecurityAttribute(handle);
                    if (attribute.Action != DeclarativeSecurityAction.Demand)
                        continue;

                    // Permission set: '.', count, then per permission its type name, blob size, named arguments.
                    var blob = reader.GetBlobReader(attribute.PermissionSet);
                    if (blob.ReadByte() != '.')
                        continue;

                    int count = blob.ReadCompressedInteger();
                    for (int i = 0; i < count; i++)
                    {
                        string typeName = blob.ReadSerializedString();
                        int size = blob.ReadCompressedInteger();
                        int end = blob.Offset + size;

                        if (typeName.StartsWith(PERMISSION_ATTRIBUTE + ","))
                        {
                            string resource = null, operation = null;
                            int namedCount = blob.ReadCompressedInteger();
                            for (int j = 0; j < namedCount; j++)
                            {
                                blob.ReadByte(); // field or property
                                if (blob.ReadSerializationTypeCode() != SerializationTypeCode.String)
                                    break;
                                string name = blob.ReadSerializedString();
                                string value = blob.ReadSerializedString();
                                if (name == "Resource") resource = value;
                                else if (name == "Operation") operation = value;
                            }
                            if (resource != null && operation != null)
                                result.Add(new KeyValuePair<string, string>(resource, operation));
                        }

                        blob.Offset = end;
                    }
                }
            }

            return result.ToArray();
        }

        #endregion
    }
}
