using CyClone.Core;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using System;
using System.IO;

namespace CyClone.Operations
{
    public class DirectoryGetFilesOperation : IOperationBase
    {
        public DirectoryGetFilesOperation(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            try
            {
                if (this.HasParamsCount(2))
                {
                    var path = this.Command.ParamsArray[1] as string;
                    var pattern = "*";
                    var options = SearchOption.AllDirectories;

                    if (this.HasParamsCount(3))
                    {
                        pattern = this.Command.ParamsArray[2] as string;
                    }
                    if (this.HasParamsCount(4))
                    {
                        options = (SearchOption)base.Command.ParamsArray[3];
                    }
                    if (!string.IsNullOrEmpty(path))
                    {
                        RaiseStarted();

                        path = Environment.ExpandEnvironmentVariables(path);

                        HandleManager.SharesList.VerifyAccess(path, FileAccess.Read, this.Dispatcher, FileMode.Open);

                        var files = Directory.GetFiles(path, pattern, options);
                        var results = new object[] { files };

                        RaiseCompleted(results);
                    }
                    else
                    {
                        RaiseInvalidParams();
                    }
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
