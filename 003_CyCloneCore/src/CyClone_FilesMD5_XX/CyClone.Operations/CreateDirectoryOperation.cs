using System;
using System.IO;
using CyClone.Core;
using SharedLib.Commands;
using SharedLib.Dispatcher;
namespace CyClone.Operations
{
    public class CreateDirectoryOperation : IOperationBase
    {
        public CreateDirectoryOperation(IDispatcherCommand cmd) : base(cmd)
        {
            
        }
        public override void Execute()
        {
            try
            {
                if (HasParamsCount(2))
                {
                    var path = Command.ParamsArray[1] as string;

                    if (!string.IsNullOrEmpty(path))
                    {
                        RaiseStarted();

                        path = Environment.ExpandEnvironmentVariables(path);

                        HandleManager.SharesList.VerifyAccess(path, FileAccess.Write, this.Dispatcher, FileMode.Open);

                        cyDirectory.Create(path);

                        RaiseCompleted();
                    }
                    else
                    {
                        RaiseInvalidParams("Path");
                    }
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception e)
            {
                RaiseFailed(new object[] { e });
            }
        }
    }
} 
