// Stand-in for the macOS Security framework's keychain: records are kept in a file readable by
// the user only, ~/.smartclient-keychain.json, with real add (DuplicateItem when it exists) and
// query (ItemNotFound when nothing matches).
using System.Text.Json;
using Foundation;

namespace Security;

public enum SecKind
{
  InternetPassword = 1,
}

public enum SecAccessible
{
  AlwaysThisDeviceOnly = 6,
}

public enum SecKeyClass
{
  Symmetric = 2,
}

public enum SecStatusCode
{
  Success = 0,
  DuplicateItem = -25299,
  ItemNotFound = -25300,
}

public class SecRecord(SecKind secKind) : NSObject
{
  public SecKind Kind { get; } = secKind;

  public string Server { get; set; }

  public string Account { get; set; }

  public SecAccessible Accessible { get; set; }

  public int KeySizeInBits { get; set; }

  public SecKeyClass KeyClass { get; set; }

  public bool CanEncrypt { get; set; }

  public bool CanDecrypt { get; set; }

  public NSData ValueData { get; set; }
}

public static class SecKeyChain
{
  private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".smartclient-keychain.json");
  private static readonly object Gate = new();

  public static SecStatusCode Add(SecRecord record)
  {
    lock (Gate)
    {
      List<Item> items = Load();
      if (items.Any(item => item.Kind == record.Kind && item.Server == record.Server && item.Account == record.Account))
      {
        return SecStatusCode.DuplicateItem;
      }

      // The accessibility class is only written to the file here; the Keychain enforces it when
      // the item is read.
      items.Add(new Item(record.Kind, record.Server, record.Account, record.Accessible, record.KeySizeInBits, record.KeyClass, record.CanEncrypt, record.CanDecrypt, record.ValueData?.ToArray() ?? []));
      File.WriteAllText(FilePath, JsonSerializer.Serialize(items));
      File.SetUnixFileMode(FilePath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
      return SecStatusCode.Success;
    }
  }

  /// <summary>The first record of the query's kind whose server and account match where the query sets them.</summary>
  public static SecRecord QueryAsRecord(SecRecord query, out SecStatusCode result)
  {
    Item found;
    lock (Gate)
    {
      found = Load().FirstOrDefault(item => item.Kind == query.Kind
        && (query.Server is null || item.Server == query.Server)
        && (query.Account is null || item.Account == query.Account));
    }

    result = found is null ? SecStatusCode.ItemNotFound : SecStatusCode.Success;
    return found is null ? null : new SecRecord(found.Kind)
    {
      Server = found.Server,
      Account = found.Account,
      Accessible = found.Accessible,
      KeySizeInBits = found.KeySizeInBits,
      KeyClass = found.KeyClass,
      CanEncrypt = found.CanEncrypt,
      CanDecrypt = found.CanDecrypt,
      ValueData = NSData.FromArray(found.Value),
    };
  }

  private static List<Item> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Item>>(File.ReadAllText(FilePath)) : [];

  private sealed record Item(SecKind Kind, string Server, string Account, SecAccessible Accessible, int KeySizeInBits, SecKeyClass KeyClass, bool CanEncrypt, bool CanDecrypt, byte[] Value);
}
