using System.Reflection;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

namespace FenriVo.SmartClient.Tests.PrintSystem;

// A test double of an interface: every call goes to one function, given the member's name ("get_X",
// "add_E", a method's name) and the arguments.
public class Fake<T> : DispatchProxy where T : class
{
  private Func<string, object[], object> answer;

  public static T Of(Func<string, object[], object> answer)
  {
    var proxy = Create<T, Fake<T>>();
    ((Fake<T>)(object)proxy).answer = answer;
    return proxy;
  }

  protected override object Invoke(MethodInfo method, object[] args) => this.answer(method.Name, args);
}

// A queue known by name and description; its monitored flag is kept per name, as the print system
// keeps it per queue, so clones share it.
public sealed class FakePrinter(string name, string description, HashSet<string> monitored) : IPrinter
{
  public string Name => name;
  public string Description => description;
  public string DescriptiveName => description;
  public string FullName => $"{name} ({description})";
  public bool IsMonitored { get => monitored.Contains(name); set { if (value) monitored.Add(name); else monitored.Remove(name); } }
  public IPrinter Clone() => new FakePrinter(name, description, monitored);
  public bool Equals(IPrinter other) => other?.Name == name;
  public override bool Equals(object obj) => this.Equals(obj as IPrinter);
  public override int GetHashCode() => name.GetHashCode();
  public void Dispose() { }
  public void Pause() => throw new NotSupportedException();
  public void Resume() => throw new NotSupportedException();
  public IPrintJobs GetAllJobs() => throw new NotSupportedException();
  public IPrintJobs GetActiveJobs() => throw new NotSupportedException();
  public void RemoveJobs() => throw new NotSupportedException();
  public IPrintJob GetJob(uint id) => throw new NotSupportedException();
}

public sealed class FakePrinters(IEnumerable<IPrinter> printers) : List<IPrinter>(printers), IPrinters
{
  public void Dispose() { }
}
