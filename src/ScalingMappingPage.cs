/*
 * A Windows Forms page that shows the scaling and mapping settings of a motion device. ReadParams
 * reads host parameters through a read-only connector, picks at most one of three scaling controls
 * (scaling in drive, rotary, linear), hands the read to it and sets group visibility; switching a
 * motor-type radio button writes the choice back. _bUpdatingData stops the CheckedChanged events
 * that ReadParams raises itself from writing anything. Without an ISLINEARMOTOR parameter the
 * choice lives only in bIsLinearMotor and ReadParams runs again. SoftMotionService forwards
 * mapping-table work to a shared editor using a cached connector.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Scaling & Mapping page
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia_softmotion.chm::/_sm_edt_drive_scaling_mapping.htm")]
	class ScalingMappingPage : UserControl, ISMEditorPage
	{
		private ISMDeviceContext m_smc = null;
		/// <summary>
		/// True while ReadParams fills the controls; _ehDataChanged ignores events then, and a
		/// nested ReadParams returns at once.
		/// </summary>
		private bool _bUpdatingData = false;
		// used only when ISLINEARMOTOR is not available
		private bool bIsLinearMotor = false;
		/// <summary>
		/// The three scaling controls share one connector delegate and fetch connectors themselves;
		/// the mapping control gets a service that caches a read-only connector at this moment.
		/// </summary>
		public ScalingMappingPage(ISMDeviceContext smc)
		{
			InitializeComponent();
			this.m_smc = smc;
			this.m_scalingSettingsFull.Initialize(new GetConnectorT(this.m_smc.GetConnector));
			this.m_scalingSettingsLinear.Initialize(new GetConnectorT(this.m_smc.GetConnector));
			this.m_scalingSettingsDrive.Initialize(new GetConnectorT(this.m_smc.GetConnector));
			this.m_mappingControl.Initialize(new SoftMotionService(this.m_smc));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && ( components != null ))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalingMappingPage));
			this.gbMapping = new System.Windows.Forms.GroupBox();
			this.m_mappingControl = new PELTELOR.ElreVia.DeviceEditorSoftMotion.MappingControl();
			this.gbScaling = new System.Windows.Forms.GroupBox();
			this.m_scalingSettingsFull = new PELTELOR.ElreVia.DeviceEditorSoftMotion.ScalingSettings_Full();
			this.m_scalingSettingsLinear = new PELTELOR.ElreVia.DeviceEditorSoftMotion.ScalingSettings_Linear();
			this.m_scalingSettingsDrive = new PELTELOR.ElreVia.DeviceEditorSoftMotion.ScalingSettings_ScalingInDrive();
			this.tlScaling = new System.Windows.Forms.TableLayoutPanel();
			this.gbMotorType = new System.Windows.Forms.GroupBox();
			this.rbRotary = new System.Windows.Forms.RadioButton();
			this.rbLinear = new System.Windows.Forms.RadioButton();
			this.gbMapping.SuspendLayout();
			this.gbScaling.SuspendLayout();
			this.tlScaling.SuspendLayout();
			this.gbMotorType.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbMapping
			// 
			resources.ApplyResources(this.gbMapping, "gbMapping");
			this.gbMapping.Controls.Add(this.m_mappingControl);
			this.gbMapping.Name = "gbMapping";
			this.gbMapping.TabStop = false;
			// 
			// m_mappingControl
			// 
			resources.ApplyResources(this.m_mappingControl, "m_mappingControl");
			this.m_mappingControl.Name = "m_mappingControl";
			// 
			// gbScaling
			// 
			this.gbScaling.Controls.Add(this.m_scalingSettingsFull);
			this.gbScaling.Controls.Add(this.m_scalingSettingsLinear);
			this.gbScaling.Controls.Add(this.m_scalingSettingsDrive);
			resources.ApplyResources(this.gbScaling, "gbScaling");
			this.gbScaling.Name = "gbScaling";
			this.gbScaling.TabStop = false;
			// 
			// m_scalingSettingsFull
			// 
			resources.ApplyResources(this.m_scalingSettingsFull, "m_scalingSettingsFull");
			this.m_scalingSettingsFull.Name = "m_scalingSettingsFull";
      // 
      // m_scalingSettingsLinear
      // 
      resources.ApplyResources(this.m_scalingSettingsLinear, "m_scalingSettingsLinear");
      this.m_scalingSettingsLinear.Name = "m_scalingSettingsLinear";
      // 
      // m_scalingSettingsDrive
      // 
      resources.ApplyResources(this.m_scalingSettingsDrive, "m_scalingSettingsDrive");
      this.m_scalingSettingsDrive.Name = "m_scalingSettingsDrive";
			// 
			// tlScaling
			// 
			this.tlScaling.Controls.Add(this.gbMotorType, 0, 0);
			this.tlScaling.Controls.Add(this.gbScaling, 1, 0);
			resources.ApplyResources(this.tlScaling, "tlScaling");
			this.tlScaling.Name = "tlScaling";
			// 
			// gbMotorType
			// 
			this.gbMotorType.Controls.Add(this.rbRotary);
			this.gbMotorType.Controls.Add(this.rbLinear);
			this.gbMotorType.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.gbMotorType, "gbMotorType");
			this.gbMotorType.Name = "gbMotorType";
			this.gbMotorType.TabStop = false;
			// 
			// rbRotary
			// 
			resources.ApplyResources(this.rbRotary, "rbRotary");
			this.rbRotary.Name = "rbRotary";
			this.rbRotary.CheckedChanged += new System.EventHandler(this._ehDataChanged);
			// 
			// rbLinear
			// 
			resources.ApplyResources(this.rbLinear, "rbLinear");
			this.rbLinear.Name = "rbLinear";
			this.rbLinear.CheckedChanged += new System.EventHandler(this._ehDataChanged);
			// 
			// ScalingMappingPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tlScaling);
			this.Controls.Add(this.gbMapping);
			this.Name = "ScalingMappingPage";
			this.gbMapping.ResumeLayout(false);
			this.gbScaling.ResumeLayout(false);
			this.tlScaling.ResumeLayout(false);
			this.gbMotorType.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		#endregion

		#region ISMEditorPage Members

		public void ReadParams()
		{
			IConnector con = m_smc.GetConnector(false);
			// With no connector nothing runs, and all controls keep their previous state.
			if (_bUpdatingData == false && con != null)
			{
				_bUpdatingData = true;

				// mapping or not?
				ParamAccessor pa = new ParamAccessor(con.HostParameterSet);
				bool bAllowMapping = pa.IsWritable(DeviceParameter.RATIOTECHUNITSNUM)
					&& pa.IsWritable(DeviceParameter.RATIOTECHUNITSDENOM);

				// scaling in drive?
				IParameter param = con.HostParameterSet.GetParameter(DeviceParameter.SCALINGSETTINGSINDRIVE);
				bool bScalingInDrive = param != null && ParamAccessor.ToBool(param.Value);
				this.m_scalingSettingsDrive.Visible = bScalingInDrive;
				this.m_scalingSettingsDrive.Enabled = bScalingInDrive;
			
				// linear motor or rotatory motor?
				param = con.HostParameterSet.GetParameter(DeviceParameter.ISLINEARMOTOR);
				// if no ISLINEARMOTOR available, use settings in bIsLinearMotor
				bool bLinearMotor = param != null ? ParamAccessor.ToBool(param.Value) : bIsLinearMotor;
				// Setting Checked raises CheckedChanged when the value changes; the flag set above
				// keeps _ehDataChanged from writing it back.
				this.rbLinear.Checked = bLinearMotor;
				this.rbRotary.Checked = !bLinearMotor;

				// scaling & mapping
				bool bFull = this.m_scalingSettingsFull.RequiredParametersPresent();
				bool bLinear = this.m_scalingSettingsLinear.RequiredParametersPresent();
				// Example: scaling not in drive, linear motor, linear parameters present gives
				// only the linear control. If the linear control's required parameters are
				// missing, neither shows and gbScaling is hidden below.
				bool bShowFull = bFull && !bScalingInDrive && !bLinearMotor;
				bool bShowLinear = bLinear && !bScalingInDrive && bLinearMotor;
				this.m_scalingSettingsFull.Visible = bShowFull;
				this.m_scalingSettingsFull.Enabled = bShowFull;
				this.m_scalingSettingsLinear.Visible = bShowLinear;
				this.m_scalingSettingsLinear.Enabled = bShowLinear;

				// Only the visible control reads its parameters; scaling in drive takes precedence
				// over the other two.
				if (bScalingInDrive)
				{
					this.m_scalingSettingsDrive.ReadParams();
				}
				else if (bShowFull)
				{
					this.m_scalingSettingsFull.ReadParams();
				}
				else if (bShowLinear)
				{
					this.m_scalingSettingsLinear.ReadParams();
				}
				this.gbScaling.Visible = bScalingInDrive || bShowFull || bShowLinear;

				this.m_mappingControl.ReadParams();
				this.gbMapping.Visible = this.m_mappingControl.HasMappings();

				// If a call above throws, this line is skipped, the flag stays true, and later
				// reads and radio events are ignored.
				this._bUpdatingData = false;
			}
		}

		private void _ehDataChanged(object sender, EventArgs e)
		{
			if (this._bUpdatingData == false)
			{
				// The radio branch writes a parameter, so a writable connector is requested; with
				// none, the motor type is left as it is.
				IConnector con = m_smc.GetConnector(true);
				// A user switch changes both buttons, so this runs once for each; every write uses
				// rbLinear.Checked rather than the sender's own state.
				if (con != null && (sender.Equals(this.rbLinear) || sender.Equals(this.rbRotary)))
				{
					ParamAccessor pa = new ParamAccessor(con.HostParameterSet);
					if (con.HostParameterSet.GetParameter(DeviceParameter.ISLINEARMOTOR) != null)
					{
						pa.SetBool(DeviceParameter.ISLINEARMOTOR, this.rbLinear.Checked);
					}
					else
					{
						// The flag is false here, so the rerun of ReadParams shows the control
						// matching the new motor type; its Checked assignments repeat the current
						// values.
						bIsLinearMotor = this.rbLinear.Checked;
						ReadParams();
					}
				}
				else
				{
					// Reached for other senders, or for a radio button when no writable connector
					// came back; then only mapping visibility is refreshed, and only with a
					// connector.
					this._bUpdatingData = true;
					if (con != null)
					{
						this.gbMapping.Visible = this.m_mappingControl.HasMappings();
					}
					this._bUpdatingData = false;
				}
			}
		}

		public void BeforeLogin()
		{
			return;
		}

		public void AfterLogin()
		{
			return;
		}

		public void BeforeLogout()
		{
			return;
		}

		#endregion

		#region IEditorPage Members

		public Control Control
		{
			get
			{
				return this;
			}
		}

		public System.Drawing.Icon Icon
		{
			get
			{
				return null;
			}
		}

		public string PageName
		{
			get
			{
				return Strings.ScalingMappingPageName;
			}
		}

		public string PageIdentifier
		{
			get { return "SM_ScalingMapping"; }
		}
		#endregion

		#region Designer variables

		private System.Windows.Forms.GroupBox gbScaling;
		private System.Windows.Forms.GroupBox gbMapping;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ScalingSettings_ScalingInDrive m_scalingSettingsDrive;
		private ScalingSettings_Linear m_scalingSettingsLinear;
		private ScalingSettings_Full m_scalingSettingsFull;
		private System.Windows.Forms.TableLayoutPanel tlScaling;
		private System.Windows.Forms.GroupBox gbMotorType;
		private MappingControl m_mappingControl;
		public System.Windows.Forms.RadioButton rbRotary;
		public System.Windows.Forms.RadioButton rbLinear;

		#endregion
	}

	class SoftMotionService : ISoftMotionService
	{
		private IConnector m_con;
		private ISMDeviceContext m_smc;

		public SoftMotionService(ISMDeviceContext smc)
		{
			m_smc = smc;
			// Cached once; every forwarded call uses this read-only connector until
			// RequestWritableConnector replaces it.
			m_con = m_smc.GetConnector(false);
		}

		public void RequestWritableConnector()
		{
			m_con = m_smc.GetConnector(true);
		}

		public IConnector Connector { get { return m_con; } }

		public int SetMappingTable(String sTableName, uint uiParamBase, DataGridView dgv)
		{
			return APEnvironment.StaticSoftMotionEditor.SetMappingTable(m_con, sTableName, uiParamBase, dgv);
		}
		
		public void UpdateMappingTable(DataGridView dgvInputs, DataGridView dgvOutputs, ref int iNumberInputs, ref int iNumberOutputs)
		{
			APEnvironment.StaticSoftMotionEditor.UpdateMappingTable(m_con, dgvInputs, dgvOutputs, ref iNumberInputs, ref iNumberOutputs);
		}

		public void ReadParamsFromMappingTable(int iNumberParams, uint uiParamBase, DataGridView dgv)
		{
			APEnvironment.StaticSoftMotionEditor.ReadParamsFromMappingTable(m_con, iNumberParams, uiParamBase, dgv);
		}

		public void ReadMappingParamsFromConfig(int iNumberParams, uint uiParamBase, DataGridView dgv)
		{
			APEnvironment.StaticSoftMotionEditor.ReadMappingParamsFromConfig(m_con, iNumberParams, uiParamBase, dgv);
		}

		public void DoAutoMapping()
		{
			// Only the connector is cached; the editor frame and the device are fetched from the
			// context at each call.
			APEnvironment.StaticSoftMotionEditor.DoAutoMapping(m_smc.GetConnectorEditorFrame(), m_con, m_smc.GetDevice(false));
		}
	}
}
