/*
 * Generates and registers a language model that gives an application one
 * SM3_Basic.SMC_Commissioning instance per given device, declared in a generated qualified-only
 * global variable list. The provider's constructor reads the project once and groups the devices
 * by bus task, asking each device for it through the "GetBusTask" extension function. For each
 * task it then emits a function bound to that task at slot 200, which calls AfterReadInputs on the
 * task's instances, and a function run after global initialisation, which calls Initialize on
 * them. Every generated id is a name-based GUID, so regenerating gives the same ids and
 * RemoveLanguageModel can find the model again from gdApp alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
    public static class Commissioning
    {
        #region Static fields
        /// <summary>
        /// Fixed seed for the name-based GUIDs and suffix of the GVL name, so generated names and
        /// ids stay stable across regenerations.
        /// </summary>
        static readonly string SIGNATURE_NAME = "1F173BD5_7CA5_4C77_8AA7_44CC81C4FEC4";
        /// <summary>
        /// Name of the generated GVL; it is also the namespace prefix used in the generated calls
        /// and in InstancePath.
        /// </summary>
        static readonly string GVL_NAME = "_Comm_GVL_" + SIGNATURE_NAME;
        #endregion

        #region Language model provider
        /// <summary>
        /// Only the structured form of the model is supported; the string form throws.
        /// </summary>
        class LanguageModelProvider : ILanguageModelProvider, IStructuredLanguageModelProvider
        {
            #region Static fields
            static readonly string FUN_AFTER_READ_INPUTS_NAME = "_Comm_AfterReadInputs_";
            static readonly string FUN_INITIALIZE_NAME = "_Comm_Initialize_";

            static readonly string ATTR_QUALIFIED_ONLY = "qualified_only";
            static readonly string ATTR_LINKALWAYS = "linkalways";
            static readonly string ATTR_CALL_AFTER_GLOBAL_INIT_SLOT = "call_after_global_init_slot";
            /// <summary>
            /// Kept as a string because it is passed as the attribute's value.
            /// </summary>
            static readonly string AFTER_GLOBAL_INIT_SLOT = "1001";

            /// <summary>
            /// Task slot at which the per-task AfterReadInputs function is scheduled.
            /// </summary>
            static readonly int TASK_SLOT_AFTER_READ_INPUTS = 200;

            #endregion
            #region Fields
            int hProject;
            Guid gdApp;
            Guid gdDev;
            /// <summary>
            /// Id of the generated model object; it is the same value RemoveLanguageModel
            /// recomputes through GetObjectGuid.
            /// </summary>
            Guid gdId;
            CommissioningObjects commObjects;
            #endregion

            #region CTor
            public LanguageModelProvider(Guid gdApp, Guid gdDev, IEnumerable<Guid> softMotionDevices, int hProject)
            {
                this.hProject = hProject;
                this.gdApp = gdApp;
                this.gdDev = gdDev;
                this.gdId = GetObjectGuid(gdApp);
                // Devices are read and grouped here, so the model reflects the project as it was
                // when the provider was created.
                commObjects = new CommissioningObjects(softMotionDevices, GVL_NAME, hProject);
            }
            #endregion

            #region Methods
            public string GetLanguageModel()
            {
                // Callers must use GetStructuredLanguageModel instead.
                throw new NotSupportedException();
            }

            public ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder)
            {
                // The Create helpers call into this cast result, so whenever there are devices the
                // builder must implement ILanguageModelBuilder5.
                var lmbuilder5 = lmbuilder as ILanguageModelBuilder5;
                var lm = lmbuilder.CreateLanguageModel(gdApp, gdDev, gdId, "");
                // With no readable devices the model stays empty: no GVL and no functions are
                // added.
                if (commObjects.All.Any())
                {
                    lm.AddGlobalVariableList(CreateCommGVL(lmbuilder5));
                    // One pair of functions per distinct bus task; devices without a reported task
                    // share the Guid.Empty group.
                    foreach (var task in commObjects.Tasks)
                    {
                        lm.AddPou(CreateAfterReadInputsFun(lmbuilder5, task, commObjects[task]));
                        lm.AddPou(CreateInitializeFun(lmbuilder5, task, commObjects[task]));
                    }
                }
                return lm;
            }

            ILMGlobVarlist CreateCommGVL(ILanguageModelBuilder5 lmbuilder5)
            {
                var gvlId = GuidHelper.CreateNameBasedGuid(SMConstants.PLUGIN_GUID, gdId, GVL_NAME);
                var gvl = lmbuilder5.CreateGlobVarlist(GVL_NAME, gvlId);
                var declarations = lmbuilder5.CreateSequenceStatementEx(null, commObjects.All.Select(commObject => commObject.GetDeclaration(lmbuilder5)));
                var statement = lmbuilder5.CreateVariableDeclarationListStatement(null, VarFlag.qualifiedOnly, declarations);
                var interface_ = lmbuilder5.CreateSequenceStatement(null);
                // qualified_only forces access as GVL_NAME.instance, which is the form the
                // generated calls and InstancePath build.
                interface_.AddStatement(lmbuilder5.CreatePragmaAttributeStatement(null, ATTR_QUALIFIED_ONLY, null));
                interface_.AddStatement(statement);
                gvl.Interface = interface_;

                return gvl;
            }

            ILMPOU CreateAfterReadInputsFun(ILanguageModelBuilder5 lmbuilder5, Guid task, IEnumerable<CommissioningObject> commObjects)
            {
                // The task-derived suffix keeps the functions of different tasks from colliding.
                string name = UniqueFunName(FUN_AFTER_READ_INPUTS_NAME, task);
                var uuid = GuidHelper.CreateNameBasedGuid(SMConstants.PLUGIN_GUID, gdId, name); 
                var fun = lmbuilder5.CreatePou(name, uuid);

                // Binds the function to its task so it runs at the after-read-inputs slot of that
                // task.
                fun.Slot = TASK_SLOT_AFTER_READ_INPUTS;
                fun.TaskReference = task;

                // Declares a BOOL function without parameters.
                fun.Interface = lmbuilder5.CreateSequenceStatement(null, new List<IStatement>
                {                    
                    lmbuilder5.CreatePOUDeclarationStatement(null, CodeSyntaxConstants.FunctionDeclarationOperator, name, lmbuilder5.CreateSimpleType(TypeClass.Bool), 
                    new List<IVariableDeclarationListStatement>(), null, null, SignatureFlag.None)
                });
                // One call per instance of this task, in the order the devices were enumerated.
                fun.Body = lmbuilder5.CreateSequenceStatementEx(null, commObjects.Select(commObject => commObject.CreateAfterReadInputsCall(lmbuilder5)));

                return fun;
            }

            ILMPOU CreateInitializeFun(ILanguageModelBuilder5 lmbuilder5, Guid task, IEnumerable<CommissioningObject> commObjects)
            {
                string name = UniqueFunName(FUN_INITIALIZE_NAME, task);
                var uuid = GuidHelper.CreateNameBasedGuid(SMConstants.PLUGIN_GUID, gdId, name);
                var fun = lmbuilder5.CreatePou(name, uuid);

                // Not task-bound: linkalways keeps it in the link, and the attribute with value
                // 1001 schedules it after global initialisation.
                fun.Interface = lmbuilder5.CreateSequenceStatement(null, new List<IStatement>
                {
                    lmbuilder5.CreatePragmaAttributeStatement(null, ATTR_LINKALWAYS, null),
                    lmbuilder5.CreatePragmaAttributeStatement(null, ATTR_CALL_AFTER_GLOBAL_INIT_SLOT, AFTER_GLOBAL_INIT_SLOT),
                    lmbuilder5.CreatePOUDeclarationStatement(null, CodeSyntaxConstants.FunctionDeclarationOperator, name, lmbuilder5.CreateSimpleType(TypeClass.Bool), 
                    new List<IVariableDeclarationListStatement>(), null, null, SignatureFlag.None)
                });
                fun.Body = lmbuilder5.CreateSequenceStatementEx(null, commObjects.Select(commObject => commObject.CreateInitializeCall(lmbuilder5)));

                return fun;
            }

            /// <summary>
            /// The suffix is a GUID derived from the task with '-' replaced by '_', so the result
            /// is a valid identifier and is the same for the same task on every run.
            /// </summary>
            static string UniqueFunName(string baseName, Guid task)
            {
                return baseName + GuidHelper.CreateNameBasedGuid(SMConstants.PLUGIN_GUID, task, SIGNATURE_NAME).ToString().Replace('-', '_');
            }

            #endregion

            #region Helper classes
            class CommissioningObjects
            {
                /// <summary>
                /// Maps each bus task to its instances, in the order devices were listed.
                /// </summary>
                Dictionary<Guid, ICollection<CommissioningObject>> commObjects = new Dictionary<Guid, ICollection<CommissioningObject>>();
                public CommissioningObjects(IEnumerable<Guid> devices, string ns, int hProject)
                {
                    foreach (var gdDev in devices)
                    {
                        // Devices that cannot be read or are not IDeviceObject2 are skipped
                        // without error.
                        var dev = APEnvironment.ObjectMgr.GetObjectToRead(hProject, gdDev)?.Object as IDeviceObject2;
                        if (dev != null)
                        {
                            Guid task = GetDeviceBusTask(dev);
                            if (commObjects.ContainsKey(task))
                            {
                                commObjects[task].Add(new CommissioningObject(gdDev, ns, hProject));
                            }
                            else
                            {
                                commObjects.Add(task, new List<CommissioningObject> { new CommissioningObject(gdDev, ns, hProject) });
                            }
                        }
                    }
                }
                public IEnumerable<Guid> Tasks { get { return commObjects.Keys; } }

                /// <summary>
                /// Throws for an unknown task; it is only called with keys taken from Tasks.
                /// </summary>
                public IEnumerable<CommissioningObject> this[Guid task] { get { return commObjects[task]; } }

                public IEnumerable<CommissioningObject> All { get { return commObjects.Values.SelectMany(val => val); } }

                static Guid GetDeviceBusTask(IDeviceObject2 dev)
                {
                    var task = Guid.Empty;
                    // For a slot device, the plugged device object is the one asked for its task.
                    IDeviceObject dobj = dev is ISlotDeviceObject ? ((ISlotDeviceObject)dev).GetDeviceObject() : dev;
                    var eprov = dobj as IGenericInterfaceExtensionProvider;
                    // If the function is not available, the task stays Guid.Empty.
                    if (eprov != null && eprov.IsFunctionAvailable("GetBusTask"))
                    {
                        var doc = new XmlDocument();
                        doc.AppendChild(doc.CreateElement("Input"));
                        // Sends an "Input" root element and parses the reply's root text as a
                        // GUID; XmlConvert.ToGuid throws if that text is not a GUID.
                        task = XmlConvert.ToGuid(eprov.CallFunction("GetBusTask", doc).DocumentElement.InnerText);
                    }
                    return task;
                }
            }

            class CommissioningObject
            {
                const string POU_SMC_COMMISSIONING = "SM3_Basic.SMC_Commissioning";
                const string METH_AFTER_READ_INPUTS = "AfterReadInputs";
                const string METH_INITIALIZE = "Initialize";
                const string INPUT_MODULE_TYPE = "wModuleType";
                const string INPUT_INSTANCE = "dwInstance";
                const string INPUT_CONNECTOR = "pConnector";
                const string VAR_CONNECTOR = "m_pConnector";

                /// <summary>
                /// Holds the GVL name, used as the first part of the qualified call path.
                /// </summary>
                string ns;
                readonly string devInstName;
                readonly string commInstName;
                public CommissioningObject(Guid gdDev, string ns, int hProject)
                {
                    this.ns = ns;
                    var metaDev = APEnvironment.ObjectMgr.GetMetaObjectStub(hProject, gdDev);
                    this.devInstName = metaDev.Name;
                    // For a device named "Axis1" the instance is "Axis1_comm".
                    this.commInstName = InstanceName(devInstName);
                }
                public IStatement GetDeclaration(ILanguageModelBuilder lmbuilder)
                {
                    PELTELOR.ElreVia.Core.Messages.IMessage msg;	
                    // The message from CreateComplexType is not examined.
                    return lmbuilder.CreateVariableDeclarationStatement(null, commInstName, lmbuilder.CreateComplexType(POU_SMC_COMMISSIONING, out msg), null, null);
                }

                public IStatement CreateAfterReadInputsCall(ILanguageModelBuilder lmbuilder)
                {
                    // Builds the callee GVL_NAME.<device>_comm.AfterReadInputs.
                    var callee = lmbuilder.CreateCompoAccessExpression(null, 
                        lmbuilder.CreateCompoAccessExpression(null, lmbuilder.CreateVariableExpression(null, ns),
                        lmbuilder.CreateVariableExpression(null, commInstName)), lmbuilder.CreateVariableExpression(null, METH_AFTER_READ_INPUTS));
                    var inputArgs = new List<IAssignmentExpression>();
                    // The same empty list serves as both input and output arguments, so the call
                    // has no arguments.
                    return lmbuilder.CreateCallStatement(null, callee, null, null, inputArgs, inputArgs);
                }

                public IStatement CreateInitializeCall(ILanguageModelBuilder lmbuilder)
                {
                    var callee = lmbuilder.CreateCompoAccessExpression(null,
                        lmbuilder.CreateCompoAccessExpression(null, lmbuilder.CreateVariableExpression(null, ns),
                        lmbuilder.CreateVariableExpression(null, commInstName)), lmbuilder.CreateVariableExpression(null, METH_INITIALIZE));
                    // Passes wModuleType := 0 as WORD, dwInstance := 0 as DWORD and pConnector :=
                    // <device name>.m_pConnector, referring to the device's own instance by its
                    // plain name.
                    var inputArgs = new List<IAssignmentExpression>
                    { 
						lmbuilder.CreateAssignmentExpression(null, lmbuilder.CreateVariableExpression(null, INPUT_MODULE_TYPE), lmbuilder.CreateLiteralExpression(null, 0L, TypeClass.Word)),
						lmbuilder.CreateAssignmentExpression(null, lmbuilder.CreateVariableExpression(null, INPUT_INSTANCE), lmbuilder.CreateLiteralExpression(null, 0L, TypeClass.DWord)),
						lmbuilder.CreateAssignmentExpression(null, lmbuilder.CreateVariableExpression(null, INPUT_CONNECTOR),
                            lmbuilder.CreateCompoAccessExpression(null, lmbuilder.CreateVariableExpression(null, devInstName), lmbuilder.CreateVariableExpression(null, VAR_CONNECTOR)))
                    };
                    var outputArgs = new List<IAssignmentExpression>();
                    return lmbuilder.CreateCallStatement(null, callee, null, null, inputArgs, outputArgs);
                }
            }
            #endregion
        }
        #endregion

        #region Methods
        public static void PutLanguageModel(Guid gdApp, Guid gdDev, IEnumerable<Guid> softMotionDevices, int hProject)
        {
            // The provider is built fresh on each call, so the device list is re-read every time
            // the model is put.
            APEnvironment.LanguageModelMgr.PutLanguageModel(new LanguageModelProvider(gdApp, gdDev, softMotionDevices, hProject), false);
        }
        public static void RemoveLanguageModel(int hProject, Guid gdApp)
        {
            // Works without the device list because the model id depends only on gdApp.
            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(hProject, GetObjectGuid(gdApp));
        }

        /// <summary>
        /// For device "Axis1" this returns GVL_NAME + ".Axis1_comm", the qualified path the
        /// qualified_only GVL requires.
        /// </summary>
        public static string InstancePath(string deviceName)
        {
            return GVL_NAME + "." + InstanceName(deviceName);
        }
        static string InstanceName(string deviceName)
        {
            return deviceName + "_comm";
        }

        /// <summary>
        /// Same gdApp always gives the same id, which links PutLanguageModel and
        /// RemoveLanguageModel.
        /// </summary>
        static Guid GetObjectGuid(Guid gdApp)
        {
            return GuidHelper.CreateNameBasedGuid(SMConstants.PLUGIN_GUID, gdApp, SIGNATURE_NAME); 
        }
        #endregion
    }
}
