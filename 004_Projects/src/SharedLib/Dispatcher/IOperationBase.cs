using System;
using System.Threading.Tasks;
using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Base class of the handlers that run received commands and reply to their caller.
    /// <para><see cref="Execute"/> runs when the command arrives; <see cref="Update(object[])"/> and <see cref="Update(byte[])"/>
    /// when the caller sends updates; <see cref="Release"/> when the caller ends the operation. A completion or a failure ends
    /// the operation.</para>
    /// </summary>
    public abstract class IOperationBase
    {
        #region Constants
        /// <summary>
        /// Name of the path parameter in failures.
        /// </summary>
        protected const string ERROR_PARAM_PATH = "path";
        #endregion

        #region Constructor
        protected IOperationBase(IDispatcherCommand cmd)
        {
            Command = cmd ?? throw new ArgumentNullException(nameof(cmd));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the command this handler runs.
        /// </summary>
        public IDispatcherCommand Command { get; }

        /// <summary>
        /// Gets the dispatcher the command was received on.
        /// </summary>
        public IMessageDispatcher Dispatcher => Command.Dispatcher;

        /// <summary>
        /// Gets or sets the last queued step of this handler, so that its steps run in order.
        /// </summary>
        internal Task Queue { get; set; } = Task.CompletedTask;

        private DispatcherCommand Source => (DispatcherCommand)Command;

        #endregion

        #region Steps

        /// <summary>
        /// Runs the command.
        /// </summary>
        public virtual void Execute()
        {
            RaiseFailed(new NotSupportedException($"{GetType().Name} does not run commands."));
        }

        /// <summary>
        /// Takes parameters the caller sent to the running operation.
        /// </summary>
        public virtual void Update(params object[] parameters)
        {
            RaiseFailed(new NotSupportedException($"{GetType().Name} takes no updates."));
        }

        /// <summary>
        /// Takes bytes the caller sent to the running operation.
        /// </summary>
        public virtual void Update(byte[] data)
        {
            RaiseFailed(new NotSupportedException($"{GetType().Name} takes no data."));
        }

        /// <summary>
        /// Ends the operation because its connection was lost.
        /// </summary>
        public virtual void Abort()
        {
            Release();
        }

        /// <summary>
        /// Ends the operation; later updates no longer reach it.
        /// </summary>
        public virtual void Release()
        {
            Source.Owner.Remove(Source.Id, this);
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Returns true when the command has at least the count of parameters, the operation type included.
        /// </summary>
        protected bool HasParamsCount(int count)
        {
            return Command.ParamsArray.Length >= count;
        }

        /// <summary>
        /// Returns true when the command has at least the count of parameters after the operation type.
        /// </summary>
        protected bool HasOpParametersCount(int count)
        {
            return Command.ParamsArray.Length - 1 >= count;
        }

        protected T GetParameterAt<T>(int index)
        {
            return GetParameterAt<T>(index, Command.ParamsArray);
        }

        protected T GetParameterAt<T>(int index, object[] parameters)
        {
            return (T)parameters[index];
        }

        protected bool TryGetParameterAt<T>(int index, out T value)
        {
            return TryGetParameterAt(Command.ParamsArray, index, out value);
        }

        /// <summary>
        /// Gets the parameter at the index when there is one of the type.
        /// </summary>
        protected bool TryGetParameterAt<T>(object[] parameters, int index, out T value)
        {
            if (parameters != null && index >= 0 && index < parameters.Length && parameters[index] is T item)
            {
                value = item;
                return true;
            }

            value = default;
            return false;
        }

        #endregion

        #region Replies

        /// <summary>
        /// Tells the caller that the operation was accepted.
        /// </summary>
        protected void RaiseStarted()
        {
            RaiseOperationStateChange(OperationState.Started);
        }

        /// <summary>
        /// Ends the operation with its results.
        /// </summary>
        protected void RaiseCompleted(params object[] results)
        {
            RaiseOperationStateChange(OperationState.Completed, results);
        }

        /// <summary>
        /// Ends the operation with a failure; an exception among the parameters is raised on the caller's side.
        /// </summary>
        protected void RaiseFailed(params object[] parameters)
        {
            RaiseOperationStateChange(OperationState.Failed, parameters);
        }

        /// <summary>
        /// Ends the operation because the named parameter is missing.
        /// </summary>
        protected void RaiseFailedWithParam(string paramName)
        {
            RaiseFailed(new ArgumentNullException(paramName));
        }

        /// <summary>
        /// Ends the operation because its parameters, or the named one, are invalid.
        /// </summary>
        protected void RaiseInvalidParams(string paramName = null)
        {
            RaiseFailed(new ArgumentException("Invalid operation parameters.", paramName));
        }

        /// <summary>
        /// Sends an intermediate result to the caller.
        /// </summary>
        protected void RaiseOperationUpdate(params object[] parameters)
        {
            RaiseOperationStateChange(OperationState.Updated, parameters);
        }

        /// <summary>
        /// Sends bytes as an intermediate result to the caller.
        /// </summary>
        protected void RaiseOperationUpdate(byte[] buffer, int offset, int count)
        {
            var data = new byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);
            Source.Owner.Reply(Source.Id, new DispatcherMessage { State = OperationState.Updated, Data = data });
        }

        /// <summary>
        /// Sends the state with its parameters to the caller.
        /// </summary>
        protected void RaiseOperationStateChange(OperationState state, params object[] parameters)
        {
            Source.Owner.Reply(Source.Id, new DispatcherMessage { State = state, Parameters = parameters ?? new object[0] });
        }

        #endregion
    }
}
