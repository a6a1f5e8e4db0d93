/*
 * Exposes an IStartupIPC implementation over a named pipe: the host builds a stub, wraps it in an
 * ExecutorCmdProc and hands that to a NamedPipeHost, which it starts at once. Each request names a
 * method as a string and carries its arguments as a JSON object. The stub deserializes them into a
 * per-method struct, calls the implementation and serializes the return value through another
 * struct. A failure in any step comes back as ExceptionInfo inside the result instead of being
 * thrown, and disposing the host disposes the pipe host.
 */
using System;
using System.Threading.Tasks;
using CmnWebAPI;
using Newtonsoft.Json.Linq;

namespace PrilelixSyncClientLib
{
    /// <summary>
    /// Owns the pipe host for its whole life; with no finalizer, the pipe is released only when
    /// Dispose is called.
    /// </summary>
    internal sealed class StartupIPC_Host : IDisposable
    {
        private NamedPipeHost m_NpHost;

        /// <summary>
        /// Wiring runs stub, then command processor, then pipe host, then Run; the pipe name and
        /// implementation are passed through without checks.
        /// </summary>
        public StartupIPC_Host(string pipeName, IStartupIPC impl)
        {
            ExecutorCmdProc cmdProc = new ExecutorCmdProc(new StartupIPC_Stub(impl));
            m_NpHost = new NamedPipeHost(pipeName, cmdProc, 4096, 4096);
            // Run is called inside the constructor, so callers get a host that is already running
            // and have no separate start step.
            m_NpHost.Run();
        }

        public void Dispose()
        {
            // m_NpHost is assigned in the constructor, so it is set whenever construction
            // finished; each further Dispose call is forwarded to the pipe host again.
            m_NpHost.Dispose();
        }

        /// <summary>
        /// Dispatches a call by its string method name to the matching IStartupIPC member, using
        /// one input struct and one output struct per method, whose field names match the JSON
        /// property names.
        /// </summary>
        [PrilelixRpcStub(typeof(IStartupIPC))]
        private class StartupIPC_Stub : IMethodExecutor
        {
            private IStartupIPC m_Impl;

            public StartupIPC_Stub(IStartupIPC impl)
            {
                m_Impl = impl;
            }

            public OutputWrapper<JObject> ExecuteMethod(string methodName, JObject inputParamsJson)
            {
                // Blocking on Result does not wait here, because ExecuteMethodAsync does all its
                // work synchronously and returns an already completed task.
                return ExecuteMethodAsync(methodName, inputParamsJson).Result;
            }

            public Task<OutputWrapper<JObject>> ExecuteMethodAsync(string methodName, JObject inputParamsJson)
            {
                // Each branch assigns Output as its last step and the catch assigns Error, so a
                // failed call carries only the exception.
                OutputWrapper<JObject> result = default(OutputWrapper<JObject>);
                try
                {
                    switch (methodName)
                    {
                        case "Start":
                        {
                            // ToObject fills fields by name, so a property missing from the JSON
                            // leaves its field at the default, such as an empty Guid or a null
                            // pipe name; a null inputParamsJson throws here and ends in Error.
                            Start_InputParams input = inputParamsJson.ToObject<Start_InputParams>();
                            // Left unassigned on purpose: setting its only field makes the struct
                            // definitely assigned.
                            Start_OutputParams output;
                            output._returnValue_ = m_Impl.Start(input.ownerCenter, input.pipeName);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "KeepAlive":
                        {
                            // The empty struct carries nothing, so its value is dropped; only a
                            // conversion failure here changes the reply.
                            inputParamsJson.ToObject<KeepAlive_InputParams>();
                            m_Impl.KeepAlive();
                            // An empty struct serializes to an empty JSON object, so methods
                            // without a return value reply with {}.
                            KeepAlive_OutputParams output = new KeepAlive_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "SetKeepAliveTimeout":
                        {
                            SetKeepAliveTimeout_InputParams input = inputParamsJson.ToObject<SetKeepAliveTimeout_InputParams>();
                            m_Impl.SetKeepAliveTimeout(input.seconds);
                            SetKeepAliveTimeout_OutputParams output = new SetKeepAliveTimeout_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "IsComplete":
                        {
                            IsComplete_InputParams input = inputParamsJson.ToObject<IsComplete_InputParams>();
                            IsComplete_OutputParams output;
                            output._returnValue_ = m_Impl.IsComplete(input.operationID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetResults":
                        {
                            GetResults_InputParams input = inputParamsJson.ToObject<GetResults_InputParams>();
                            GetResults_OutputParams output;
                            output._returnValue_ = m_Impl.GetResults(input.operationID);
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetProcessID":
                        {
                            inputParamsJson.ToObject<GetProcessID_InputParams>();
                            GetProcessID_OutputParams output;
                            output._returnValue_ = m_Impl.GetProcessID();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "Activate":
                        {
                            Activate_InputParams input = inputParamsJson.ToObject<Activate_InputParams>();
                            m_Impl.Activate(input.operationID);
                            Activate_OutputParams output = new Activate_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "GetActivatePermission":
                        {
                            GetActivatePermission_InputParams input = inputParamsJson.ToObject<GetActivatePermission_InputParams>();
                            m_Impl.GetActivatePermission(input.operationID, input.processID);
                            GetActivatePermission_OutputParams output = new GetActivatePermission_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        case "CloseWindow":
                        {
                            CloseWindow_InputParams input = inputParamsJson.ToObject<CloseWindow_InputParams>();
                            m_Impl.CloseWindow(input.operationID);
                            CloseWindow_OutputParams output = new CloseWindow_OutputParams();
                            result.Output = JObject.FromObject(output);
                            break;
                        }
                        default:
                            // Throwing routes an unknown name through the same catch, so the
                            // method itself does not throw and the caller gets an Error.
                            throw new Exception("Unknown method name \"" + methodName + "\"");
                    }
                }
                catch (Exception ex)
                {
                    // Catches exceptions from conversion, from the implementation and from
                    // serialization alike; Output stays unset because each branch assigns it last.
                    result.Error = new ExceptionInfo(ex);
                }
                // Task.FromResult returns a finished task, so the implementation has already run
                // on the calling thread.
                return Task.FromResult(result);
            }

            /// <summary>
            /// Each field name here is the JSON property name the caller must send.
            /// </summary>
            private struct Activate_InputParams
            {
                public Guid operationID;
            }

            private struct Activate_OutputParams
            {
            }

            private struct CloseWindow_InputParams
            {
                public Guid operationID;
            }

            private struct CloseWindow_OutputParams
            {
            }

            private struct GetActivatePermission_InputParams
            {
                public Guid operationID;
                public int processID;
            }

            private struct GetActivatePermission_OutputParams
            {
            }

            private struct GetProcessID_InputParams
            {
            }

            private struct GetProcessID_OutputParams
            {
                /// <summary>
                /// Return values travel under the JSON property name _returnValue_.
                /// </summary>
                public int _returnValue_;
            }

            private struct GetResults_InputParams
            {
                public Guid operationID;
            }

            private struct GetResults_OutputParams
            {
                public string _returnValue_;
            }

            private struct IsComplete_InputParams
            {
                public Guid operationID;
            }

            private struct IsComplete_OutputParams
            {
                public bool _returnValue_;
            }

            private struct KeepAlive_InputParams
            {
            }

            private struct KeepAlive_OutputParams
            {
            }

            private struct SetKeepAliveTimeout_InputParams
            {
                public int seconds;
            }

            private struct SetKeepAliveTimeout_OutputParams
            {
            }

            private struct Start_InputParams
            {
                /// <summary>
                /// Nullable, so an absent or null ownerCenter reaches Start as null.
                /// </summary>
                public WindowPos? ownerCenter;
                public string pipeName;
            }

            private struct Start_OutputParams
            {
                public Guid _returnValue_;
            }
        }
    }
}
