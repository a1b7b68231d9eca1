using CyClone.Core;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using System;
using System.IO;

namespace CyClone.Operations
{
    public class GetFilesSystemEntriesOperation : IOperationBase
    {
        public GetFilesSystemEntriesOperation(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            try
            {
                if (HasParamsCount(2))
                {
                    var path = this.Command.ParamsArray[1] as string;

                    if (string.IsNullOrWhiteSpace(path))
                    {
                        throw new ArgumentNullException(ERROR_PARAM_PATH);
                    }
                    var pattern = "*";

                    if (this.HasParamsCount(3))
                    {
                        pattern = this.Command.ParamsArray[2] as string;
                    }
                    RaiseStarted();

                    path = Environment.ExpandEnvironmentVariables(path);

                    HandleManager.SharesList.VerifyAccess(path, FileAccess.Read, this.Dispatcher, FileMode.Open);

                    var items = cyDirectory.GetFileSystemEntries(path, pattern);
                    var results = new object[] { items };
                    RaiseCompleted(results);
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception err)
            {
                RaiseFailed(new object[] { err });
            }
        }
    }
}
