// Stand-in for the IDE (ElreVia): its language model interfaces, a builder whose nodes print
// themselves as IEC 61131-3 text, and the language model manager.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
  public enum TypeClass
  {
    Bool,
    Word,
    DWord
  }

  [Flags]
  public enum VarFlag
  {
    None = 0,
    qualifiedOnly = 1
  }

  public enum SignatureFlag
  {
    None
  }

  public static class CodeSyntaxConstants
  {
    public const string FunctionDeclarationOperator = "FUNCTION";
  }

  public interface IVarRef
  {
  }

  public interface IStatement
  {
  }

  public interface IExpression
  {
  }

  public interface IAssignmentExpression : IExpression
  {
  }

  public interface ISequenceStatement : IStatement
  {
    void AddStatement(IStatement statement);
  }

  public interface IVariableDeclarationListStatement : IStatement
  {
  }

  public interface ICompiledType
  {
  }

  public interface ILMGlobVarlist
  {
    ISequenceStatement Interface { get; set; }
  }

  public interface ILMPOU
  {
    int Slot { get; set; }
    Guid TaskReference { get; set; }
    ISequenceStatement Interface { get; set; }
    ISequenceStatement Body { get; set; }
  }

  public interface ILanguageModel
  {
    void AddGlobalVariableList(ILMGlobVarlist gvl);
    void AddPou(ILMPOU pou);
  }

  // The arguments named position and notUsed are passed as null by the plug-in and not read here.
  public interface ILanguageModelBuilder
  {
    ILanguageModel CreateLanguageModel(Guid gdApplication, Guid gdDevice, Guid gdObject, string sName);
    ICompiledType CreateComplexType(string sTypeName, out IMessage msg);
    IStatement CreateVariableDeclarationStatement(object position, string sName, ICompiledType type, IExpression initValue, object notUsed);
    IExpression CreateVariableExpression(object position, string sName);
    IExpression CreateCompoAccessExpression(object position, IExpression left, IExpression right);
    IExpression CreateLiteralExpression(object position, long lValue, TypeClass type);
    IAssignmentExpression CreateAssignmentExpression(object position, IExpression left, IExpression right);
    IStatement CreateCallStatement(object position, IExpression callee, object notUsed1, object notUsed2, List<IAssignmentExpression> inputs, List<IAssignmentExpression> outputs);
  }

  public interface ILanguageModelBuilder5 : ILanguageModelBuilder
  {
    ILMGlobVarlist CreateGlobVarlist(string sName, Guid gdObject);
    ILMPOU CreatePou(string sName, Guid gdObject);
    ISequenceStatement CreateSequenceStatement(object position);
    ISequenceStatement CreateSequenceStatement(object position, List<IStatement> statements);
    ISequenceStatement CreateSequenceStatementEx(object position, IEnumerable<IStatement> statements);
    IVariableDeclarationListStatement CreateVariableDeclarationListStatement(object position, VarFlag flags, ISequenceStatement declarations);
    IStatement CreatePragmaAttributeStatement(object position, string sAttribute, string sValue);
    IStatement CreatePOUDeclarationStatement(object position, string sOperator, string sName, ICompiledType returnType,
      List<IVariableDeclarationListStatement> varLists, object notUsed1, object notUsed2, SignatureFlag flags);
    ICompiledType CreateSimpleType(TypeClass type);
  }

  public interface ILanguageModelProvider
  {
    string GetLanguageModel();
  }

  public interface IStructuredLanguageModelProvider
  {
    ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder);
  }

  public interface ILanguageModelManager
  {
    void PutLanguageModel(ILanguageModelProvider provider, bool bNotUsed);
    void RemoveLanguageModelOfObject(int hProject, Guid gdObject);
    /// <summary>
    /// Resolves a variable path of the application; throws for an unknown one.
    /// </summary>
    IVarRef GetVarReference(Guid gdApplication, string sPath);
  }

  public class VarRef : IVarRef
  {
    public VarRef(Guid gdApplication, string sPath)
    {
      ApplicationGuid = gdApplication;
      Path = sPath;
    }

    public Guid ApplicationGuid { get; }
    public string Path { get; }
  }

  /// <summary>
  /// Builds language models whose nodes print themselves as IEC 61131-3 text (ToString).
  /// </summary>
  public class LanguageModelBuilder : ILanguageModelBuilder5
  {
    private class Node : IAssignmentExpression, ISequenceStatement, IVariableDeclarationListStatement, ICompiledType
    {
      private readonly Func<string> m_print;

      public Node(Func<string> print)
      {
        m_print = print;
      }

      public List<IStatement> Statements { get; } = new List<IStatement>();

      public void AddStatement(IStatement statement)
      {
        Statements.Add(statement);
      }

      public override string ToString()
      {
        return m_print();
      }
    }

    public class Model : ILanguageModel
    {
      private readonly List<object> m_parts = new List<object>();

      public Model(Guid gdApplication, Guid gdObject)
      {
        ApplicationGuid = gdApplication;
        ObjectGuid = gdObject;
      }

      public Guid ApplicationGuid { get; }
      public Guid ObjectGuid { get; }

      public void AddGlobalVariableList(ILMGlobVarlist gvl)
      {
        m_parts.Add(gvl);
      }

      public void AddPou(ILMPOU pou)
      {
        m_parts.Add(pou);
      }

      public override string ToString()
      {
        return $"(* language model {ObjectGuid} of application {ApplicationGuid} *)" + Environment.NewLine
          + string.Concat(m_parts.Select(part => Environment.NewLine + part + Environment.NewLine));
      }
    }

    private class Gvl : ILMGlobVarlist
    {
      public string Name;
      public Guid ObjectGuid;
      public ISequenceStatement Interface { get; set; }

      public override string ToString()
      {
        return $"(* GVL {Name} {ObjectGuid} *)" + Environment.NewLine + Interface;
      }
    }

    private class Pou : ILMPOU
    {
      public string Name;
      public Guid ObjectGuid;
      public int Slot { get; set; }
      public Guid TaskReference { get; set; }
      public ISequenceStatement Interface { get; set; }
      public ISequenceStatement Body { get; set; }

      public override string ToString()
      {
        return $"(* POU {Name} {ObjectGuid}, task {TaskReference}, slot {Slot} *)" + Environment.NewLine + Interface
          + Environment.NewLine + Body;
      }
    }

    private static string Lines(IEnumerable<object> items)
    {
      return string.Join(Environment.NewLine, items);
    }

    public ILanguageModel CreateLanguageModel(Guid gdApplication, Guid gdDevice, Guid gdObject, string sName)
    {
      return new Model(gdApplication, gdObject);
    }

    public ICompiledType CreateComplexType(string sTypeName, out IMessage msg)
    {
      msg = null;
      return new Node(() => sTypeName);
    }

    public ICompiledType CreateSimpleType(TypeClass type)
    {
      return new Node(() => type.ToString().ToUpperInvariant());
    }

    public IStatement CreateVariableDeclarationStatement(object position, string sName, ICompiledType type, IExpression initValue, object notUsed)
    {
      return new Node(() => $"{sName} : {type}" + (initValue != null ? " := " + initValue : "") + ";");
    }

    public IExpression CreateVariableExpression(object position, string sName)
    {
      return new Node(() => sName);
    }

    public IExpression CreateCompoAccessExpression(object position, IExpression left, IExpression right)
    {
      return new Node(() => $"{left}.{right}");
    }

    public IExpression CreateLiteralExpression(object position, long lValue, TypeClass type)
    {
      return new Node(() => lValue.ToString());
    }

    public IAssignmentExpression CreateAssignmentExpression(object position, IExpression left, IExpression right)
    {
      return new Node(() => $"{left} := {right}");
    }

    public IStatement CreateCallStatement(object position, IExpression callee, object notUsed1, object notUsed2,
      List<IAssignmentExpression> inputs, List<IAssignmentExpression> outputs)
    {
      // Outputs are printed as "formal => actual".
      var args = inputs.Select(a => a.ToString()).Concat(outputs == inputs ? new string[0] : outputs.Select(a => a.ToString().Replace(" := ", " => ")));
      return new Node(() => $"{callee}({string.Join(", ", args)});");
    }

    public ILMGlobVarlist CreateGlobVarlist(string sName, Guid gdObject)
    {
      return new Gvl { Name = sName, ObjectGuid = gdObject };
    }

    public ILMPOU CreatePou(string sName, Guid gdObject)
    {
      return new Pou { Name = sName, ObjectGuid = gdObject };
    }

    public ISequenceStatement CreateSequenceStatement(object position)
    {
      return CreateSequenceStatementEx(position, new IStatement[0]);
    }

    public ISequenceStatement CreateSequenceStatement(object position, List<IStatement> statements)
    {
      return CreateSequenceStatementEx(position, statements);
    }

    public ISequenceStatement CreateSequenceStatementEx(object position, IEnumerable<IStatement> statements)
    {
      Node seq = null;
      seq = new Node(() => Lines(seq.Statements));
      seq.Statements.AddRange(statements);
      return seq;
    }

    public IVariableDeclarationListStatement CreateVariableDeclarationListStatement(object position, VarFlag flags, ISequenceStatement declarations)
    {
      // The plug-in declares variable lists in global variable lists only.
      return new Node(() => "VAR_GLOBAL" + Environment.NewLine + "\t" + declarations.ToString().Replace(Environment.NewLine, Environment.NewLine + "\t")
        + Environment.NewLine + "END_VAR");
    }

    public IStatement CreatePragmaAttributeStatement(object position, string sAttribute, string sValue)
    {
      return new Node(() => sValue == null ? $"{{attribute '{sAttribute}'}}" : $"{{attribute '{sAttribute}' := '{sValue}'}}");
    }

    public IStatement CreatePOUDeclarationStatement(object position, string sOperator, string sName, ICompiledType returnType,
      List<IVariableDeclarationListStatement> varLists, object notUsed1, object notUsed2, SignatureFlag flags)
    {
      return new Node(() => Lines(new object[] { $"{sOperator} {sName} : {returnType}" }.Concat(varLists)));
    }
  }

  /// <summary>
  /// Keeps the language model of each provider under the object guid of that model.
  /// </summary>
  public class LanguageModelManager : ILanguageModelManager
  {
    private readonly OnlineManager m_onlineMgr;

    public LanguageModelManager(OnlineManager onlineMgr)
    {
      m_onlineMgr = onlineMgr;
    }

    public Dictionary<Guid, ILanguageModel> Models { get; } = new Dictionary<Guid, ILanguageModel>();

    public void PutLanguageModel(ILanguageModelProvider provider, bool bNotUsed)
    {
      var model = (LanguageModelBuilder.Model)((IStructuredLanguageModelProvider)provider).GetStructuredLanguageModel(new LanguageModelBuilder());
      Models[model.ObjectGuid] = model;
    }

    public void RemoveLanguageModelOfObject(int hProject, Guid gdObject)
    {
      Models.Remove(gdObject);
    }

    public IVarRef GetVarReference(Guid gdApplication, string sPath)
    {
      if (!m_onlineMgr.GetPlc(gdApplication).Has(sPath))
      {
        throw new ArgumentException("Unknown variable " + sPath, nameof(sPath));
      }
      return new VarRef(gdApplication, sPath);
    }
  }
}
