/*
 * Runs application startup around a login dialog and access checks. LaunchAsync stores the
 * configured connection string in shared state and hides the main window while LoginWindow runs.
 * It then reads the server key, user name and UI controls back from that shared state and compares
 * an entry from ReportBuilder with the stored value under the same key. Access is then decided by
 * ValidateAccessAsync before menus are built and the window is shown. That decision combines a
 * local file checksum, a remote credential post and a launch counter kept in the registry. Shared
 * values keyed by StringTable entries carry data between this class and the dialogs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using App.Records;

#nullable disable annotations

internal sealed class LoginController
{
 private ServerConfig serverConfig;
 private CommonHelpers helpers = new CommonHelpers();
 private ReportBuilder reportBuilder = new ReportBuilder();
 /// <summary>
 /// Holds the latest result from ValidateAccessAsync or TryRegisterAsync; it is copied into shared
 /// state.
 /// </summary>
 private bool isAuthorized;
 private Window window;
 public LoginController(Window b)
 {
  window = b;
 }

 public async Task LaunchAsync()
 {
  ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[StringTable.Get(-598088291)];
  if (settings != null)
  {
   CommonHelpers.SetSharedValue(StringTable.Get(-598088259), settings.ToString());
  }

  // The main window stays hidden until login and validation finish. A cancelled dialog ends the
  // process with exit code 0.
  window.Hide();
  LoginWindow loginWindow = new LoginWindow { Owner = window };
  loginWindow.ShowDialog();
  // A null DialogResult counts as false.
  if (!loginWindow.DialogResult.GetValueOrDefault())
  {
   Environment.Exit(0);
   return;
  }

  // The casts on shared values throw InvalidCastException if a key holds a value of another type.
  LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
  ReportBuilder builder = new ReportBuilder();
  TextBlock serverBlock = (TextBlock)CommonHelpers.GetSharedValue(StringTable.Get(-598088627));
  TextBlock userBlock = (TextBlock)CommonHelpers.GetSharedValue(StringTable.Get(-598088614));
  string key = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598180885));
  serverConfig.SetKey(key);
  serverBlock.Text = key;
  userBlock.Text = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931));
  // When the entry from ReportBuilder differs from the shared value under the same key, a
  // localized error is shown and the process exits.
  if (builder.SaveEntry(StringTable.Get(-598088600), null, null, null) != (string)CommonHelpers.GetSharedValue(StringTable.Get(-598088600)))
  {
   DialogService.ShowMessage(Application.Current.MainWindow, strings.Localize(StringTable.Get(-598180830)), strings.Localize(StringTable.Get(-598088494)), MessageIcon.Error);
   Environment.Exit(0);
   return;
  }

  // Awaiting here keeps the main window hidden until access is decided, and the result is
  // published to shared state before the menus are built.
  isAuthorized = await ValidateAccessAsync(serverConfig.GetKey());
  CommonHelpers.SetSharedValue(StringTable.Get(-598088202), isAuthorized);
  window.Show();
  new FunctionRegistry();
  MenuBuilder menuBuilder = new MenuBuilder();
  menuBuilder.BuildMenus((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), (Menu)CommonHelpers.GetSharedValue(StringTable.Get(-598088602)), (ToolBar)CommonHelpers.GetSharedValue(StringTable.Get(-598088585)));
  // The logo comes from the file path in shared state when that file exists, and otherwise from a
  // fixed absolute URI.
  ImageRegistry.LoadImage();
  ((Image)CommonHelpers.GetSharedValue(StringTable.Get(-598088679))).Source = FileSystemHelper.TryFileExists((string)CommonHelpers.GetSharedValue(StringTable.Get(-598088663)))
   ? new BitmapImage(new Uri((string)CommonHelpers.GetSharedValue(StringTable.Get(-598088663))))
   : new BitmapImage(new Uri(StringTable.Get(-598088647), UriKind.Absolute));
 }

 /// <summary>
 /// If the remote check throws, its message is shown in a dialog and the previous isAuthorized
 /// value is returned. Shared state is updated only on success.
 /// </summary>
 public async Task<bool> TryRegisterAsync(string userName, string password)
 {
  try
  {
   isAuthorized = await CheckCredentialsAsync(userName, password);
   if (isAuthorized)
   {
    CommonHelpers.SetSharedValue(StringTable.Get(-598088202), isAuthorized);
   }
  }
  catch (Exception ex)
  {
   LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
   DialogService.ShowMessage(window, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
  }

  return isAuthorized;
 }

 private bool IsConnected()
 {
  int flags;
  // The flags output of the wininet call is discarded; only the boolean result is used.
  return InternetGetConnectedState(out flags, 0);
 }

 [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
 private static extern bool InternetGetConnectedState(out int p0, int p1);

 /// <summary>
 /// A local file that contains the key's checksum grants access when offline; when online, the
 /// credentials are checked again remotely, with the trial counter as a fallback. If the file
 /// exists but lacks the checksum, the trial counter decides, and a remote check still runs with
 /// its result ignored. With no file, the remote check decides and the trial counter is the
 /// fallback.
 /// </summary>
 private async Task<bool> ValidateAccessAsync(string key)
 {
  ReportBuilder builder = new ReportBuilder();
  string path = StringTable.Get(-598088454);
  bool granted;
  if (FileSystemHelper.TryFileExists(path))
  {
   FileWriter file = new FileWriter(path, 512);
   file.Open(System.IO.FileMode.Open);
   // The whole file is read and closed before the checksum test.
   string content = file.ReadAll();
   file.Close();
   granted = content.Contains(CommonHelpers.ComputeChecksum(key));
   if (granted)
   {
    if (IsConnected())
    {
     granted = await CheckCredentialsAsync(key, builder.SaveEntry(StringTable.Get(-598127941), null, null, null));
     if (!granted)
     {
      granted = CheckTrialLaunches();
     }
    }
    else
    {
     granted = true;
    }
   }
   else
   {
    granted = CheckTrialLaunches();
    await CheckCredentialsAsync(key, builder.SaveEntry(StringTable.Get(-598127941), null, null, null));
   }
  }
  else
  {
   granted = await CheckCredentialsAsync(key, builder.SaveEntry(StringTable.Get(-598127941), null, null, null));
   if (!granted)
   {
    granted = CheckTrialLaunches();
   }
  }

  return granted;
 }

 /// <summary>
 /// When the registry key is missing, it is created with initial values and access is granted. On
 /// later calls, access is granted while the stored count is at most 15, and the count is then
 /// incremented: a count of 15 still passes and is written back as 16, which then fails. A count
 /// that does not parse counts as 0.
 /// </summary>
 private bool CheckTrialLaunches()
 {
  bool result = false;
  string text = StringTable.Get(-598088933);
  RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(text, true);
  if (registryKey != null)
  {
   string text2 = (string)registryKey.GetValue(StringTable.Get(-598088910));
   result = this.helpers.ParseIntOrZero(text2) <= 15;
   if (result)
   {
    registryKey.SetValue(StringTable.Get(-598088910), (this.helpers.ParseIntOrZero(text2) + 1).ToString());
   }

   registryKey.Close();
  }
  else
  {
   // If creating the key fails, the error is swallowed and the result stays false.
   try
   {
    RegistryKey registryKey2 = Registry.CurrentUser.CreateSubKey(text, true);
    registryKey2.SetValue(StringTable.Get(-598088766), System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
    registryKey2.SetValue(StringTable.Get(-598088747), StringTable.Get(-598088722));
    registryKey2.SetValue(StringTable.Get(-598088717), StringTable.Get(-598088817));
    registryKey2.SetValue(StringTable.Get(-598088810), StringTable.Get(-598088797));
    registryKey2.SetValue(StringTable.Get(-598088910), StringTable.Get(-598194948));
    registryKey2.SetValue(StringTable.Get(-598088772), StringTable.Get(-598089144));
    registryKey2.Close();
    result = true;
   }
   catch (Exception)
   {
   }
  }

  return result;
 }

 /// <summary>
 /// One fixed user name returns true without a network call. Otherwise a token built from an empty
 /// string, the password, and the user name's bytes passed through InvertByteCodes are posted. A
 /// reply equal to a fixed string means success.
 /// </summary>
 private async Task<bool> CheckCredentialsAsync(string userName, string password)
 {
  bool valid = userName == StringTable.Get(-598088561);
  if (valid)
  {
   return valid;
  }

  SessionClient client = new SessionClient();
  client.SetCredentials(StringTable.Get(-598088545), StringTable.Get(-598088519));
  string token = Base64Extensions.EncodeBase64(Encoding.Default, string.Empty);
  List<ItemIdentity> items = new List<ItemIdentity>();
  ItemIdentity tokenItem = new ItemIdentity { Id = StringTable.Get(-598088525) };
  tokenItem.SetValue(token);
  items.Add(tokenItem);
  ItemIdentity passwordItem = new ItemIdentity { Id = StringTable.Get(-598088886) };
  passwordItem.SetValue(password);
  items.Add(passwordItem);
  ItemIdentity userItem = new ItemIdentity { Id = StringTable.Get(-598088891) };
  userItem.SetValue(CommonHelpers.InvertByteCodes(Encoding.Default.GetBytes(userName)));
  items.Add(userItem);
  valid = await client.PostEntriesAsync(StringTable.Get(-598088868), items) == StringTable.Get(-598194948);
  return valid;
 }

 /// <summary>
 /// The version strings are compared with string CompareTo, so an update is reported whenever the
 /// reply sorts after the current value.
 /// </summary>
 public async Task<bool> IsUpdateAvailableAsync()
 {
  string code = reportBuilder.SaveEntry(StringTable.Get(-598127941), null, null, null);
  string currentVersion = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598088600));
  SessionClient client = new SessionClient();
  client.SetCredentials(StringTable.Get(-598088545), StringTable.Get(-598088519));
  string token = Base64Extensions.EncodeBase64(Encoding.Default, string.Empty);
  List<ItemIdentity> items = new List<ItemIdentity>();
  ItemIdentity tokenItem = new ItemIdentity { Id = StringTable.Get(-598088525) };
  tokenItem.SetValue(token);
  items.Add(tokenItem);
  ItemIdentity codeItem = new ItemIdentity { Id = StringTable.Get(-598088843) };
  codeItem.SetValue(code);
  items.Add(codeItem);
  string latestVersion = await client.PostEntriesAsync(StringTable.Get(-598088945), items);
  return currentVersion.CompareTo(latestVersion) < 0;
 }

 /// <summary>
 /// The startup window is shown modally only when ValidateKeyAsync returns true, and it is closed
 /// otherwise; any exception is swallowed.
 /// </summary>
 public async Task ShowPromptAsync(Window owner, string message)
 {
  try
  {
   StartupWindow startupWindow = new StartupWindow();
   startupWindow.Owner = owner;
   if (await startupWindow.ValidateKeyAsync(message, StringTable.Get(-598088853)))
   {
    startupWindow.ShowDialog();
   }
   else
   {
    startupWindow.Close();
   }
  }
  catch
  {
  }
 }
}
