/*
 * Checks the language model that the commissioning code builds for drive objects. Three drives are
 * registered in the in-memory object manager: two on one task, one of them wrapped in a
 * SlotDevice, and a third on a second task. The single stored model is printed, and its text is
 * searched for the expected declarations, calls and attributes. The tests also check that
 * repeating the generation with the same inputs prints the same text, that removal empties the
 * model store, and that an empty drive list still yields a model but with no variable list or
 * function.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace Tests
{
  public class CommissioningTests
  {
    /// <summary>
    /// Fresh guids each run, so the expected text is matched with these values interpolated rather
    /// than with fixed strings.
    /// </summary>
    static readonly Guid APP = Guid.NewGuid();
    static readonly Guid TASK1 = Guid.NewGuid();
    static readonly Guid TASK2 = Guid.NewGuid();

    /// <summary>
    /// Counts the non-overlapping occurrences of a literal substring; Regex.Escape keeps characters
    /// such as '(' or '.' from acting as pattern syntax, e.g. Count("a.b a.b", "a.b") gives 2.
    /// </summary>
    static int Count(string sText, string sPart)
    {
      return Regex.Matches(sText, Regex.Escape(sPart)).Count;
    }

    [Fact]
    public void GeneratesOneInstancePerDriveAndTwoFunctionsPerBusTask()
    {
      Example.Program.LoadPlugIn();
      var drives = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
      Example.Program.Objects.Add(Host.PROJECT, drives[0], "Axis1", Example.Program.CreateAxis(TASK1));
      // The second drive is wrapped in a SlotDevice, and the loop below expects its name in the
      // same declarations and calls as the plain ones.
      Example.Program.Objects.Add(Host.PROJECT, drives[1], "Axis2", new SlotDevice(Example.Program.CreateAxis(TASK1)));
      Example.Program.Objects.Add(Host.PROJECT, drives[2], "Axis3", Example.Program.CreateAxis(TASK2));

      Commissioning.PutLanguageModel(APP, Guid.Empty, drives, Host.PROJECT);
      // Single() also asserts that exactly one model was stored for the application.
      string sText = Example.Program.LanguageModels.Models.Values.Single().ToString();

      Assert.Contains("{attribute 'qualified_only'}", sText);
      Assert.Equal("_Comm_GVL_1F173BD5_7CA5_4C77_8AA7_44CC81C4FEC4.Axis1_comm", Commissioning.InstancePath("Axis1"));
      foreach (string sName in new[] { "Axis1", "Axis2", "Axis3" })
      {
        Assert.Contains(sName + "_comm : SM3_Basic.SMC_Commissioning;", sText);
        Assert.Contains(Commissioning.InstancePath(sName) + ".AfterReadInputs();", sText);
        Assert.Contains(Commissioning.InstancePath(sName) + $".Initialize(wModuleType := 0, dwInstance := 0, pConnector := {sName}.m_pConnector)", sText);
      }
      // Axis1 and Axis2 share TASK1 and Axis3 runs on TASK2, so two functions are expected, not
      // three: drives on the same task share one function, and each task's POU sits in slot 200.
      Assert.Equal(2, Count(sText, "FUNCTION _Comm_AfterReadInputs_"));
      Assert.Contains($"task {TASK1}, slot 200 *)", sText);
      Assert.Contains($"task {TASK2}, slot 200 *)", sText);
      Assert.Equal(2, Count(sText, "FUNCTION _Comm_Initialize_"));
      Assert.Equal(2, Count(sText, "{attribute 'linkalways'}"));
      Assert.Equal(2, Count(sText, "{attribute 'call_after_global_init_slot' := '1001'}"));

      // the same inputs give the same names and guids, under the same object
      Commissioning.PutLanguageModel(APP, Guid.Empty, drives, Host.PROJECT);
      // Comparing the whole printed text checks that the generated names, guids and object key are
      // the same on the second run.
      Assert.Equal(sText, Example.Program.LanguageModels.Models.Values.Single().ToString());

      Commissioning.RemoveLanguageModel(Host.PROJECT, APP);
      Assert.Empty(Example.Program.LanguageModels.Models);
    }

    [Fact]
    public void NoDrivesGiveAnEmptyModel()
    {
      Example.Program.LoadPlugIn();
      // An empty drive array still stores exactly one model, as Single() requires, just without
      // any declarations or functions.
      Commissioning.PutLanguageModel(APP, Guid.Empty, new Guid[0], Host.PROJECT);
      Assert.DoesNotContain("VAR_GLOBAL", Example.Program.LanguageModels.Models.Values.Single().ToString());
      Assert.DoesNotContain("FUNCTION", Example.Program.LanguageModels.Models.Values.Single().ToString());
    }
  }
}
