/*
 * Collects diagnostic text about Microsoft Office and about several COM classes from the Windows
 * registry and from COM objects, and returns it as arrays of report lines. BuildOfficeReport finds
 * each Office application's executable through App Paths keys, then reads its file and registry
 * version. BuildSystemReport runs three sections with the same steps: create a COM object and
 * print its properties, walk a class registration chain under HKEY_CLASSES_ROOT in the same-bit
 * view and, on 64-bit Windows, the cross-bit view, then scan Internet Explorer extension values in
 * both hives. Helpers that receive the list append to it, and most failures are caught and written
 * as lines or swallowed. GetStoredDefaultValue can write to HKEY_CURRENT_USER, copying the default
 * value from HKEY_LOCAL_MACHINE.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// Holds only static members and no fields, so calls share no state beyond the lists passed in and
/// the registry itself.
/// </summary>
internal sealed class OfficeRegistryReporter
{
	/// <summary>
	/// Enum.GetNames returns these in value order, so BuildOfficeReport reports Access, Excel,
	/// Word, Outlook, PowerPoint in that order. Each name plus ".EXE" is also used as an App Paths
	/// key name and as a ProgID.
	/// </summary>
	public enum MSOfficeApp
	{
		Access,
		Excel,
		Word,
		Outlook,
		PowerPoint
	}

	/// <summary>
	/// Resolves a ProgID to its registered class GUID, formatted by Guid.ToString() in the default
	/// hyphenated form. Passing true for throwOnError makes an unknown ProgID throw rather than
	/// return null. The catch then appends an error line to the caller's list and the method
	/// returns the empty string.
	/// </summary>
	public static string GetClassGuidFromProgId(List<string> lines, string progId)
	{
		string result = string.Empty;
		try
		{
			result = Type.GetTypeFromProgID(progId, null, true).GUID.ToString();
		}
		catch (Exception ex)
		{
			// The ProgID fills placeholder {1} and the exception type name fills {0}, so the
			// argument order differs from the order in the text.
			string item = string.Format("Error al recuperar el Programmatic ID con nombre '{1}'. Tipo de error: {0}", ex.GetType().Name, progId);
			lines.Add(item);
		}
		return result;
	}

	/// <summary>
	/// Writes one line per item with 1-based indexes from 1 to Count inclusive. For Count 3 it
	/// writes a summary line and then "Agent 1", "Agent 2", "Agent 3". An empty collection yields
	/// only the single "no agents" line.
	/// </summary>
	public static void AppendValueEntries(List<string> lines, IComItemCollection items)
	{
		if (items.Count == 0)
		{
			lines.Add("No hay ningún agente de Outlook instalado");
			return;
		}
		lines.Add("Hay instalados " + items.Count + " agentes de Outlook");
		for (int i = 1; i <= items.Count; i++)
		{
			// The index is boxed into an object because GetItem takes it by ref as object. A ref
			// int would not match that signature.
			object index = i;
			string moduleName = items.GetItem(ref index).ModuleName.ToString();
			lines.Add($"Agent {i}: ModuleName={moduleName},");
		}
	}

	/// <summary>
	/// Derives the major version from the App Paths default value by removing the "&lt;App&gt;.EXE"
	/// name and every backslash, then parsing what remains. For example, "\16\Excel.EXE" becomes
	/// "16". Returns 0 when the key is absent, has no default value or leaves text that is not a
	/// number, such as a full path.
	/// </summary>
	public static int GetInstalledOfficeVersion(MSOfficeApp app)
	{
		int result = 0;
		string exeName = Enum.GetName(typeof(MSOfficeApp), app) + ".EXE";
		// Opens the key read-only and only under HKEY_LOCAL_MACHINE. Unlike GetOfficeInstallPath,
		// there is no HKEY_CURRENT_USER fallback here.
		RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + exeName + "\\", false);
		if (registryKey != null)
		{
			// Replace is case-sensitive, so the name is removed only when it matches the enum
			// spelling exactly.
			int.TryParse(Convert.ToString(registryKey.GetValue(string.Empty, null)).Replace(exeName, string.Empty).Replace("\\", string.Empty), out result);
			// Close is reached only for an opened key. By this point TryParse has already set
			// result, to 0 if parsing failed.
			registryKey.Close();
		}
		return result;
	}

	/// <summary>
	/// Maps the app to its executable file name and returns that name's App Paths default value,
	/// looking in HKEY_LOCAL_MACHINE first and HKEY_CURRENT_USER second. Returns null when neither
	/// hive yields a value.
	/// </summary>
	public static string GetOfficeInstallPath(MSOfficeApp app)
	{
		string path = null;
		string exeName = null;
		switch (app)
		{
		case MSOfficeApp.Word:
			exeName = "winword.exe";
			break;
		case MSOfficeApp.Excel:
			exeName = "excel.exe";
			break;
		case MSOfficeApp.PowerPoint:
			exeName = "powerpnt.exe";
			break;
		case MSOfficeApp.Outlook:
			exeName = "OUTLOOK.EXE";
			break;
		case MSOfficeApp.Access:
			exeName = "MSACCESS.EXE";
			break;
		}
		// Uppercasing gives names such as "WINWORD.EXE" or "POWERPNT.EXE". Registry key names are
		// case-insensitive, so this only normalises the string.
		exeName = exeName.ToUpper();
		// Pass 1 reads HKEY_LOCAL_MACHINE and pass 2 reads HKEY_CURRENT_USER. The continue skips
		// pass 2 once pass 1 produced a non-empty path, so the machine-wide entry wins when both
		// exist.
		for (int i = 1; i <= 2; i++)
		{
			if (!string.IsNullOrEmpty(path))
			{
				continue;
			}
			// The variable first holds the hive root and is then replaced by the opened subkey.
			// Only the subkey is closed.
			RegistryKey registryKey = ((i == 1) ? Registry.LocalMachine : Registry.CurrentUser);
			try
			{
				registryKey = registryKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + exeName, false);
				if (registryKey != null)
				{
					// The default value is the executable's full path, e.g. "C:\Office\WINWORD.EXE".
					// A missing default value throws and is swallowed by the empty catch, leaving
					// the result null for that hive.
					path = registryKey.GetValue("").ToString();
					registryKey.Close();
				}
			}
			catch
			{
			}
		}
		return path;
	}

	/// <summary>
	/// Builds the Office section. It lists the known product entries, then gives each MSOfficeApp
	/// its own subsection with the version, path, file version and class GUID, or with an error
	/// line.
	/// </summary>
	public static string[] BuildOfficeReport()
	{
		List<string> list = new List<string>();
		SystemInfo.AddHeading(list, 1, "Información de Microsoft Office");
		SystemInfo.AddHeading(list, 2, "Versiones de Microsoft Office");
		// An empty product collection yields one "no products" line. Otherwise the entries are
		// written by position from Values, in the collection's own order.
		if (SystemDiagnostics.OfficeProducts.Count == 0)
		{
			list.Add("No hay productos");
		}
		else
		{
			list.Add("Versiones instaladas");
			list.Add(string.Empty);
			for (int i = 0; i < SystemDiagnostics.OfficeProducts.Count; i++)
			{
				list.Add(SystemDiagnostics.OfficeProducts.Values[i]);
			}
		}
		SystemInfo.AddHeading(list, 2, "Ejecutables de Microsoft Office");
		foreach (string appName in Enum.GetNames(typeof(MSOfficeApp)))
		{
			list.Add(SystemInfo.SubsectionTag + "Información del ejecutable de " + appName);
			// For example, "Excel.EXE" is used below as the ProgID passed to
			// GetClassGuidFromProgId.
			string progId = appName + ".EXE";
			string exePath = GetOfficeInstallPath((MSOfficeApp)Enum.Parse(typeof(MSOfficeApp), appName));
			// When no registry path is found, the subsection gets only the error line and a blank
			// line; version lookups are skipped.
			if (string.IsNullOrEmpty(exePath))
			{
				list.Add("Error: no se encontró la ruta del ejecutable en el registro del sistema");
				list.Add(string.Empty);
				continue;
			}
			// A path that is registered but has no file behind it gets a single error line instead
			// of version details.
			if (File.Exists(exePath))
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(exePath);
				// The major version comes from the registry default value, not from the file.
				// FileVersionInfo supplies only the "Versión de archivo" line.
				int version = GetInstalledOfficeVersion((MSOfficeApp)Enum.Parse(typeof(MSOfficeApp), appName));
				string str = "Microsoft Office ";
				// Major versions map to release names. 13, 0 (no version read) and any other
				// unlisted value are reported as unknown.
				switch (version)
				{
				case 16:
					str += "2016/2019/365";
					break;
				case 15:
					str += "2013";
					break;
				case 14:
					str += "2010";
					break;
				case 12:
					str += "2007";
					break;
				case 11:
					str += "2003";
					break;
				case 10:
					str += "2002";
					break;
				case 9:
					str += "2000";
					break;
				case 8:
					str += "98";
					break;
				case 7:
					str += "95";
					break;
				default:
					str += "(desconocida)";
					break;
				}
				list.Add("Versión de Office: " + version.ToString() + " [" + str + "]");
				list.Add("Ruta de instalación: " + exePath);
				list.Add("Versión de archivo: " + versionInfo.FileVersion);
				// The argument is evaluated first. On failure, GetClassGuidFromProgId's error line
				// is added before this line, which then ends with an empty GUID.
				list.Add("Número de revisión: " + GetClassGuidFromProgId(list, progId));
			}
			else
			{
				list.Add("Error: " + exePath + " no encontrado (posiblemente mal instalado)");
			}
			list.Add(string.Empty);
		}
		// ToArray copies the items, so clearing the list afterwards leaves the returned array
		// intact.
		string[] result = list.ToArray();
		list.Clear();
		return result;
	}

	/// <summary>
	/// Runs three sections in fixed order: Internet Explorer, WinSock and the update client. Each
	/// section has a heading, a COM property dump, CheckClassRegistration and CheckExtensions. All
	/// three pass the same three key names; only the title and the name searched in extension
	/// values differ. A final line reports the stored default value from GetStoredDefaultValue.
	/// </summary>
	public static string[] BuildSystemReport()
	{
		List<string> list = new List<string>();
		SystemInfo.AddHeading(list, 1, "Internet Connection Settings (IE)");
		SystemInfo.AddHeading(list, 2, "Versiones instaladas de Internet Explorer");
		ReportInternetExplorer(list);
		// The three key names bind to the parameters progIdKey, classId and entryKey, in that
		// order.
		CheckClassRegistration("Internet_Connection_Settings_1", "Internet Settings", "ProxyEnable", "AutoConfigURL", "AutoDetect", list);
		CheckExtensions("Internet_Connection_Settings_1", "Internet Settings", list);
		SystemInfo.AddHeading(list, 2, "Versión y elementos de Windows Sockets (WinSock)");
		ReportWinSock(list);
		CheckClassRegistration("Internet_Connection_Settings_2", "WinSock", "ProxyEnable", "AutoConfigURL", "AutoDetect", list);
		CheckExtensions("Internet_Connection_Settings_2", "WinSock", list);
		SystemInfo.AddHeading(list, 2, "Versiones instaladas Microsoft update client");
		ReportUpdateClient(list);
		CheckClassRegistration("Internet_Connection_Settings_3", "Microsoft update client", "ProxyEnable", "AutoConfigURL", "AutoDetect", list);
		CheckExtensions("Internet_Connection_Settings_3", "Microsoft update client", list);
		string connectionType = GetStoredDefaultValue();
		// Only the literal "Unknown", in any case, selects the failure message. An empty result
		// from GetStoredDefaultValue falls to the else branch and prints as "...es: ."
		if (string.Compare(connectionType, "Unknown", ignoreCase: true) == 0)
		{
			list.Add("Windows Update no funciona correctamente, no puede acceder a internet");
		}
		else
		{
			list.Add("El tipo de conexión de Windows Update es: " + connectionType + ".");
		}
		list.Add(string.Empty);
		string[] result = list.ToArray();
		list.Clear();
		return result;
	}

	/// <summary>
	/// Creates the COM class with the fixed CLSID and reads properties through ComObjectInfo and
	/// its IHostWindow view. Lines added before a failure stay in the list, so a failure part-way
	/// leaves a partial section followed by the error line.
	/// </summary>
	private static void ReportInternetExplorer(List<string> lines)
	{
		SystemInfo.AddHeading(lines, 3, "Versiones actuales instaladas de Internet Explorer");
		try
		{
			lines.Add("Versiones actuales instaladas de Internet Explorer");
			ComObjectInfo info = (ComObjectInfo)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("63D35456-65C6-11d0-83C7-00AA006BC386")));
			lines.Add("Versión: " + info.Caption);
			lines.Add("Ruta de instalación: " + info.Url);
			lines.Add("Tamaño de Texto Predeterminado: " + ((IHostWindow)info).IsVisible.ToString());
			lines.Add("Registered User: " + ((IHostWindow)info).Parent.Location);
			AppendValueEntries(lines, ((IHostWindow)info).Document);
			info = null;
			lines.Add("Nota: el número de versión de Internet Explorer tal vez no se corresponda al correspondiente nivel de JAVA. Para consultar el nivel de JAVA deberá dirigirse a la consola de configuración de JAVA desde el panel de control. Allí busque la pestaña acerca de, dentro de ella deberá aparecer el nivel de JAVA instalado.");
		}
		catch (COMException ex)
		{
			// COMException is caught before the general case because it is more specific.
			// ErrorCode is the HRESULT of the failed COM call.
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Error: " + ex.ErrorCode + "  Mensaje: " + ex.Message);
		}
		catch (Exception ex2)
		{
			// Catches other failures, such as an InvalidCastException when the created object does
			// not support one of the casts.
			lines.Add("Pueden existir errores en el registro " + ex2.GetType().Name + "  Mensaje: " + ex2.Message);
		}
	}

	/// <summary>
	/// Same structure as ReportInternetExplorer, reading through the IComFolder and IComAppInfo
	/// views and listing Items with AppendValueEntries.
	/// </summary>
	private static void ReportWinSock(List<string> lines)
	{
		SystemInfo.AddHeading(lines, 3, "Versiones actuales instaladas del API WinSock");
		try
		{
			lines.Add("Versiones actuales instaladas del API Windows Sockets (WinSock) y elementos básicos del SO");
			// Same creation pattern as in ReportInternetExplorer: an unregistered class fails here and
			// is reported by the COMException branch.
			IComFolder folder = (IComFolder)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("AC597600-74F1-11D0-A712-00A0C91515C9")));
			lines.Add("Versión: " + folder.Path);
			lines.Add("Versión: " + ((IComAppInfo)folder).LocaleId.ToString());
			lines.Add("Versión Máxima: " + ((IComAppInfo)folder).IsVisible.ToString());
			lines.Add("Registered User: " + ((IComAppInfo)folder).Parent.Title);
			AppendValueEntries(lines, ((IComAppInfo)folder).Items);
			folder = null;
			lines.Add("Nota: la versión de Windows Sockets obtenida no es lo mismo que la versión del sistema operativo");
		}
		catch (COMException ex)
		{
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Error: " + ex.ErrorCode + "  Mensaje: " + ex.Message);
		}
		catch (Exception ex2)
		{
			lines.Add("Pueden existir errores en el registro " + ex2.GetType().Name + "  Mensaje: " + ex2.Message);
		}
	}

	/// <summary>
	/// Creates the update-client COM class and prints its location and revision. It then runs the
	/// command on the item found under "Addins" and lists every entry of the workbook host's
	/// Toolbars collection with its caption, class ID, path and type.
	/// </summary>
	private static void ReportUpdateClient(List<string> lines)
	{
		SystemInfo.AddHeading(lines, 3, "Versiones instaladas Microsoft update client");
		try
		{
			lines.Add("Versiones actuales instaladas de Microsoft update client");
			ComAppHandle app = (ComAppHandle)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("CD1B618B-64A5-11d0-83CF-00AA006BC386")));
			string revision = app.Comment;
			// A null or empty Comment is shown as "(unknown)" rather than as a blank value.
			if (string.IsNullOrEmpty(revision))
			{
				revision = "(unknown)";
			}
			lines.Add("Versión: " + ((IComWorkbook)app).Location);
			lines.Add("Número de revisión: " + revision);
			AppendValueEntries(lines, ((IComWorkbook)app).Sheets);
			((IComCommandHost)((IComWorkbook)app).FindItem("Addins")).ExecuteCommand(string.Empty, string.Empty, false, Missing.Value);
			// Toolbars is read after the command call above has run. The enumeration casts each
			// element to ListItem, so an element of another type throws and is reported by the
			// catch below.
			IComPageSetup toolbars = ((IComCommandHost)((IComWorkbook)app).Workbook).Toolbars;
			// The counter is incremented before use, so entries are numbered from 1. Each entry is
			// preceded by a blank line.
			int control = 0;
			foreach (ListItem item in toolbars)
			{
				lines.Add(string.Empty);
				control++;
				lines.Add("Control " + control);
				lines.Add("Nombre: " + ((IComDocumentProperties)item).Caption);
				lines.Add("ID de la clase: " + item.Subject);
				lines.Add("Ruta: " + item.Keywords);
				string type = "Tipo: ";
				// Four IComPropertySet members get a descriptive label; any other Owner value is
				// shown as unknown.
				switch (((IComDocumentProperties)item).Owner)
				{
				case IComPropertySet.BinaryAddin:
					type += "Complemento binario (un ActiveX)";
					break;
				case IComPropertySet.HtmlDocument:
					type += "Documento HTML";
					break;
				case IComPropertySet.DataExchange:
					type += "Intercambio dinámico de datos";
					break;
				case IComPropertySet.ObjectEmbedding:
					type += "Incrustación de objetos";
					break;
				default:
					type += "(Desconocido)";
					break;
				}
				lines.Add(type);
			}
			app = null;
			lines.Add("Nota: actualmente solo se recuperan los Addins de Microsoft update, si existieran también Addins de Microsoft Update Offline estos no aparecerán en el Jetcheck");
		}
		catch (COMException ex)
		{
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Error: " + ex.ErrorCode + "  Mensaje: " + ex.Message);
		}
		catch (Exception ex2)
		{
			lines.Add("Pueden existir errores en el registro " + ex2.GetType().Name + "  Mensaje: " + ex2.Message);
		}
	}

	/// <summary>
	/// Reads the default value of the Internet Explorer key from HKEY_CURRENT_USER. If that is
	/// empty, it reads the same value from HKEY_LOCAL_MACHINE and copies it into HKEY_CURRENT_USER.
	/// Returns the user value, or the empty string when neither hive has one.
	/// </summary>
	private static string GetStoredDefaultValue()
	{
		string userValue = string.Empty;
		string machineValue = string.Empty;
		try
		{
			RegistryKey registryKey = Registry.CurrentUser;
			RegistryKey registryKey2 = registryKey.OpenSubKey("Software\\Microsoft\\Internet Explorer\\", writable: false);
			// A missing key makes OpenSubKey return null, and the GetValue call then throws; a
			// non-string value fails the cast. Both land in the empty catch and leave userValue empty.
			userValue = (string)registryKey2.GetValue(string.Empty);
			registryKey2.Close();
			registryKey.Close();
		}
		catch
		{
		}
		// HKEY_LOCAL_MACHINE is consulted only when the per-user read produced null or an empty
		// string; read errors are swallowed in the same way as above.
		if (string.IsNullOrEmpty(userValue))
		{
			try
			{
				RegistryKey registryKey3 = Registry.LocalMachine;
				RegistryKey registryKey4 = registryKey3.OpenSubKey("Software\\Microsoft\\Internet Explorer\\", writable: false);
				machineValue = (string)registryKey4.GetValue(string.Empty);
				registryKey4.Close();
				registryKey3.Close();
			}
			catch
			{
			}
		}
		// The copy runs only when HKCU had nothing and HKLM had a value. If the write fails, userValue
		// stays empty, so the caller sees an empty string.
		if (string.IsNullOrEmpty(userValue) && !string.IsNullOrEmpty(machineValue))
		{
			try
			{
				RegistryKey registryKey5 = Registry.CurrentUser;
				RegistryKey registryKey6;
				// Opens SOFTWARE\Microsoft read-only and creates it if absent, then opens the
				// Internet Explorer key writable or creates it. Either way, registryKey6 is
				// non-null before SetValue.
				if ((registryKey6 = registryKey5.OpenSubKey(@"SOFTWARE\Microsoft", writable: false)) == null)
				{
					registryKey6 = registryKey5.CreateSubKey(@"SOFTWARE\Microsoft");
				}
				registryKey6.Close();
				if ((registryKey6 = registryKey5.OpenSubKey("Software\\Microsoft\\Internet Explorer", writable: true)) == null)
				{
					registryKey6 = registryKey5.CreateSubKey("Software\\Microsoft\\Internet Explorer");
				}
				// Writes the machine value as the key's default value. userValue is set only after
				// the write and closes succeed.
				registryKey6.SetValue(string.Empty, machineValue);
				registryKey6.Close();
				registryKey5.Close();
				userValue = machineValue;
			}
			catch (Exception)
			{
			}
		}
		// Normalises a null userValue, such as a missing value cast to string, to the empty
		// string.
		if (string.IsNullOrEmpty(userValue))
		{
			return string.Empty;
		}
		return userValue;
	}

	/// <summary>
	/// Validates a chain of HKEY_CLASSES_ROOT entries: progIdKey's CLSID and ProgID subkeys, the
	/// ProgID's CLSID, the class key, the entryKey links, and the server subkeys under the linked
	/// key. In the primary series, any failed step throws and the outer catch records one error
	/// line, so nothing after it runs. The cross-bit series on 64-bit Windows writes warning lines
	/// instead of throwing.
	/// </summary>
	private static void CheckClassRegistration(string title, string name, string progIdKey, string classId, string entryKey, List<string> lines)
	{
		SystemInfo.AddHeading(lines, 3, "Registro " + title);
		try
		{
			bool crossBit = false;
			// CheckClassServer decides crossBit. A false result aborts the whole check through the
			// throw below.
			if (!CheckClassServer(classId, ref crossBit, lines))
			{
				throw new Exception("Configuración de IE " + title + " incorrectas! valor: ");
			}
			// sameBit is always the opposite of crossBit. It is passed as the flag to
			// SystemInfo.OpenRegistryKey for the primary series, while crossBit is the flag for
			// the second series.
			bool sameBit = !crossBit;
			// The two view names are only labels in the output. With crossBit true, the primary
			// series is labelled HKEY_CURRENT_USER and the second HKEY_LOCAL_MACHINE.
			string primaryView = (crossBit ? "HKEY_CURRENT_USER" : "HKEY_LOCAL_MACHINE");
			lines.Add("Registro " + title + " en " + primaryView + ".");
			lines.Add(string.Empty);
			string secondaryView = (sameBit ? "HKEY_CURRENT_USER" : "HKEY_LOCAL_MACHINE");
			lines.Add("Propietario del ClassID");
			string progId = null;
			string classIdValue = null;
			RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(progIdKey);
			try
			{
				if (classKey == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + progIdKey + " no encontrado en el registro " + primaryView + ".");
				}
				lines.Add("Clave del registro: " + GetViewName(classKey));
				SystemInfo.ScanRegistryKey(classKey, 1, lines, true, null, null);
				lines.Add(string.Empty);
				using (RegistryKey clsidKey = classKey.OpenSubKey("CLSID"))
				{
					if (clsidKey == null)
					{
						throw new Exception(classKey.Name + " subclave CLSID no encontrada.");
					}
					// The CLSID default value must equal classId, ignoring case. A missing default
					// value makes ToString throw, which the outer catch also reports.
					classIdValue = clsidKey.GetValue(string.Empty).ToString();
					if (string.Compare(classIdValue, classId, ignoreCase: true) != 0)
					{
						throw new Exception("El valor en la clave principal del registro no se corresponde con el valor en el apartado ACCESO DIRECTO A INTERNET.");
					}
					lines.Add("Valor de la clave principal del registro: " + classIdValue);
					lines.Add(string.Empty);
					clsidKey.Close();
				}
				using (RegistryKey progIdSubKey = classKey.OpenSubKey("ProgID"))
				{
					if (progIdSubKey == null)
					{
						throw new Exception(classKey.Name + " subclave ProgID no encontrada.");
					}
					// progId, read from the ProgID subkey, names the key opened after this block.
					progId = progIdSubKey.GetValue(string.Empty).ToString();
					if (string.IsNullOrEmpty(progId))
					{
						throw new Exception("ProgID no encontrado.");
					}
					lines.Add("Valor del ProgID: " + progId);
					lines.Add(string.Empty);
					progIdSubKey.Close();
				}
				classKey.Close();
			}
			finally
			{
				if (classKey != null)
				{
					classKey.Dispose();
				}
			}
			// Second link in the chain: HKEY_CLASSES_ROOT\<progId>\CLSID must also hold classId.
			// The nested finally blocks dispose each key even when a check throws.
			RegistryKey progIdKeyValue = Registry.ClassesRoot.OpenSubKey(progId);
			try
			{
				if (progIdKeyValue == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + progId + " no encontrado en el registro.");
				}
				RegistryKey progIdClsidKey = progIdKeyValue.OpenSubKey("CLSID");
				try
				{
					if (progIdClsidKey == null)
					{
						throw new Exception(progIdKeyValue.Name + " subclave CLSID no encontrada.");
					}
					lines.Add("Clave del registro: " + GetViewName(progIdClsidKey));
					classIdValue = progIdClsidKey.GetValue(string.Empty).ToString();
					if (string.Compare(classIdValue, classId, ignoreCase: true) != 0)
					{
						throw new Exception("El ClassID del ProgID no se corresponde con el valor esperado.");
					}
					lines.Add("Valor del ClassID del ProgID: " + classIdValue);
					progIdClsidKey.Close();
				}
				finally
				{
					if (progIdClsidKey != null)
					{
						progIdClsidKey.Dispose();
					}
				}
			}
			finally
			{
				if (progIdKeyValue != null)
				{
					progIdKeyValue.Dispose();
				}
			}
			lines.Add(string.Empty);
			lines.Add("Extracción del identificador de clase " + primaryView + ":");
			// The key path is the CLSID value with a leading backslash, opened with the same-bit
			// flag.
			RegistryKey registryKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + classIdValue, sameBit);
			try
			{
				if (registryKey == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + classIdValue + " no encontrado en el registro.");
				}
				lines.Add("Clave del registro: " + GetViewName(registryKey));
				SystemInfo.ScanRegistryKey(registryKey, 1, lines, true, null, null);
				lines.Add(string.Empty);
				registryKey.Close();
			}
			finally
			{
				if (registryKey != null)
				{
					registryKey.Dispose();
				}
			}
			lines.Add("Extracción del nombre de la clase a partir del ProgID en " + primaryView + ":");
			string linkedClassId = string.Empty;
			string linkedKey = string.Empty;
			string defaultEntry = string.Empty;
			RegistryKey entryRegKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + entryKey, sameBit);
			try
			{
				if (entryRegKey == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + entryKey + " no encontrado en el registro.");
				}
				lines.Add("Clave del registro: " + GetViewName(entryRegKey));
				// Three scans of the entry key: "Insertable" gives linkedClassId, "TypeLib" gives
				// linkedKey, and "TypeLib" with "Version" gives defaultEntry. All three must be
				// non-empty. They are tested in the order linkedKey, defaultEntry, linkedClassId,
				// so the first empty one decides the exception message.
				linkedClassId = SystemInfo.ScanRegistryKey(entryRegKey, 1, lines, true, "Insertable", string.Empty);
				linkedKey = SystemInfo.ScanRegistryKey(entryRegKey, 1, lines, false, "TypeLib", string.Empty);
				defaultEntry = SystemInfo.ScanRegistryKey(entryRegKey, 1, lines, false, "TypeLib", "Version");
				lines.Add(string.Empty);
				if (string.IsNullOrEmpty(linkedKey))
				{
					throw new Exception("Insertable no encontrado.");
				}
				if (string.IsNullOrEmpty(defaultEntry))
				{
					throw new Exception("InprocServer32 no encontrado.");
				}
				if (string.IsNullOrEmpty(linkedClassId))
				{
					throw new Exception("TreatAs no encontrado.");
				}
				entryRegKey.Close();
			}
			finally
			{
				if (entryRegKey != null)
				{
					entryRegKey.Dispose();
				}
			}
			lines.Add("Extracción del identificador de clase " + primaryView + ":");
			RegistryKey linkedClassKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + linkedClassId, sameBit);
			try
			{
				if (linkedClassKey == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + linkedClassId + " no encontrado en el registro.");
				}
				lines.Add("Clave del registro: " + GetViewName(linkedClassKey));
				SystemInfo.ScanRegistryKey(linkedClassKey, 1, lines, true, null, null);
				lines.Add(string.Empty);
				linkedClassKey.Close();
			}
			finally
			{
				if (linkedClassKey != null)
				{
					linkedClassKey.Dispose();
				}
			}
			lines.Add("Extracción de la ruta de instalación " + primaryView + ":");
			RegistryKey linkedRegKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + linkedKey, sameBit);
			try
			{
				if (linkedRegKey == null)
				{
					throw new Exception(Registry.ClassesRoot.Name + "\\" + linkedKey + " no encontrado en el registro.");
				}
				lines.Add("Clave del registro: " + GetViewName(linkedRegKey));
				// The subkey-count and name checks below only add warning lines and never stop the
				// check.
				string[] subKeyNames = linkedRegKey.GetSubKeyNames();
				if (subKeyNames.Length == 0)
				{
					lines.Add("Aviso: no dispone de ninguna subclave.");
				}
				if (subKeyNames.Length > 1)
				{
					lines.Add("Aviso: existe más de una subclave principal.");
				}
				// The != operator compares ordinally and case-sensitively. "1.0" and "1.00", for
				// example, count as different.
				if (subKeyNames.Length > 0 && subKeyNames[0] != defaultEntry)
				{
					lines.Add("Aviso: único subkey debe ser la principal CLSID");
				}
				SystemInfo.ScanRegistryKey(linkedRegKey, 1, lines, true, defaultEntry, string.Empty);
				// The expected server subkey follows crossBit. With crossBit false, LocalServer32
				// must name an existing file and InprocServer32 must be empty.
				string serverName = (crossBit ? "InprocServer32" : "LocalServer32");
				string serverPath = SystemInfo.ScanRegistryKey(linkedRegKey, 1, lines, false, serverName, string.Empty);
				lines.Add(string.Empty);
				if (string.IsNullOrEmpty(serverPath))
				{
					lines.Add("Aviso: " + serverName + " no encontrado.");
				}
				else if (!File.Exists(serverPath))
				{
					lines.Add("Aviso: archivo no encontrado " + serverPath + ".");
				}
				else
				{
					lines.Add("Servidor " + serverName + ": " + serverPath);
					lines.Add(string.Empty);
				}
				// Because sameBit is !crossBit, this is always the other of the two server names.
				// Any value found here is only a warning.
				string otherServerName = (sameBit ? "InprocServer32" : "LocalServer32");
				serverPath = SystemInfo.ScanRegistryKey(linkedRegKey, 1, lines, false, otherServerName, string.Empty);
				if (!string.IsNullOrEmpty(serverPath))
				{
					lines.Add("Aviso: " + otherServerName + " no debe tener un valor.");
					lines.Add("Si dispusiera de un valor activo podrían producirse errores en la aplicación que lo utilice.");
				}
				linkedRegKey.Close();
			}
			finally
			{
				if (linkedRegKey != null)
				{
					linkedRegKey.Dispose();
				}
			}
			lines.Add(string.Empty);
			// The second series runs only on 64-bit Windows and opens keys with crossBit as the
			// flag. Missing keys here produce lines rather than exceptions, so the later steps
			// still run.
			if (Environment.Is64BitOperatingSystem)
			{
				SystemInfo.AddHeading(lines, 3, "Series 2 (cross-bit) " + secondaryView + " para " + title);
				lines.Add("Extracción del identificador de clase " + secondaryView + ":");
				RegistryKey crossClassKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + classIdValue, crossBit);
				try
				{
					if (crossClassKey == null)
					{
						lines.Add("Serie 2 (cross-bit) " + Registry.ClassesRoot.Name + "\\" + classIdValue + " no encontrado en el registro " + secondaryView + ".");
						// The "Serie 3" alternative lines are added only when crossBit is true.
						if (crossBit)
						{
							lines.Add("Serie 3 (all-bit) ALTERNATIVA");
							lines.Add("Serie 3 (all-bit) " + Registry.ClassesRoot.Name + "\\" + classIdValue + " en " + primaryView + " y " + secondaryView);
						}
					}
					else
					{
						lines.Add("Clave del registro: " + GetViewName(crossClassKey));
						SystemInfo.ScanRegistryKey(crossClassKey, 1, lines, true, null, null);
						lines.Add(string.Empty);
						crossClassKey.Close();
					}
				}
				finally
				{
					if (crossClassKey != null)
					{
						crossClassKey.Dispose();
					}
				}
				lines.Add("Extracción del nombre de la clase a partir del ProgID en " + secondaryView + ":");
				string crossLinkedClassId = string.Empty;
				string crossLinkedKey = string.Empty;
				string crossDefaultEntry = string.Empty;
				RegistryKey crossEntryKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + entryKey, crossBit);
				try
				{
					if (crossEntryKey == null)
					{
						lines.Add("Serie 2 (cross-bit) " + Registry.ClassesRoot.Name + "\\" + entryKey + " no encontrado en el registro " + secondaryView + ".");
						if (crossBit)
						{
							lines.Add("Serie 3 (all-bit) ALTERNATIVA");
							lines.Add("Serie 3 (all-bit) " + Registry.ClassesRoot.Name + "\\" + entryKey + " en " + primaryView + " y " + secondaryView);
						}
					}
					else
					{
						lines.Add("Clave del registro: " + GetViewName(crossEntryKey));
						crossLinkedClassId = SystemInfo.ScanRegistryKey(crossEntryKey, 1, lines, true, "Insertable", string.Empty);
						crossLinkedKey = SystemInfo.ScanRegistryKey(crossEntryKey, 1, lines, false, "TypeLib", string.Empty);
						crossDefaultEntry = SystemInfo.ScanRegistryKey(crossEntryKey, 1, lines, false, "TypeLib", "Version");
						crossEntryKey.Close();
					}
					// These checks run whether or not the entry key opened. A missing key leaves
					// all three values empty and produces all three warnings.
					if (string.IsNullOrEmpty(crossLinkedKey))
					{
						lines.Add("Aviso: Insertable no encontrado.");
					}
					if (string.IsNullOrEmpty(crossDefaultEntry))
					{
						lines.Add("Aviso: InprocServer32 no encontrado.");
					}
					if (string.IsNullOrEmpty(crossLinkedClassId))
					{
						lines.Add("Advertencia: TreatAs no encontrado.");
					}
				}
				finally
				{
					if (crossEntryKey != null)
					{
						crossEntryKey.Dispose();
					}
				}
				// Each follow-up lookup runs only when its scanned value is non-empty.
				if (!string.IsNullOrEmpty(crossLinkedClassId))
				{
					lines.Add("Extracción del identificador de clase " + secondaryView + ":");
					RegistryKey crossLinkedClassKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + crossLinkedClassId, crossBit);
					try
					{
						if (crossLinkedClassKey == null)
						{
							lines.Add("Serie 2 (cross-bit) " + Registry.ClassesRoot.Name + "\\" + crossLinkedClassId + " no encontrado en el registro " + secondaryView + ".");
						}
						else
						{
							lines.Add("Clave del registro: " + GetViewName(crossLinkedClassKey));
							SystemInfo.ScanRegistryKey(crossLinkedClassKey, 1, lines, true, null, null);
							lines.Add(string.Empty);
							crossLinkedClassKey.Close();
						}
					}
					finally
					{
						if (crossLinkedClassKey != null)
						{
							crossLinkedClassKey.Dispose();
						}
					}
				}
				if (!string.IsNullOrEmpty(crossLinkedKey))
				{
					lines.Add("Extracción de la ruta de instalación " + secondaryView + ":");
					RegistryKey crossLinkedRegKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, "\\" + crossLinkedKey, crossBit);
					try
					{
						if (crossLinkedRegKey == null)
						{
							lines.Add("Serie 2 (cross-bit) " + Registry.ClassesRoot.Name + "\\" + crossLinkedKey + " no encontrado en el registro.");
						}
						else
						{
							lines.Add("Clave del registro: " + GetViewName(crossLinkedRegKey));
							string[] subKeyNames2 = crossLinkedRegKey.GetSubKeyNames();
							if (subKeyNames2.Length == 0)
							{
								lines.Add("Aviso: no subkeys..?");
							}
							if (subKeyNames2.Length > 1)
							{
								lines.Add($"Aviso: {subKeyNames2.Length} key found, should only be one!");
							}
							if (subKeyNames2.Length > 0 && subKeyNames2[0] != defaultEntry)
							{
								lines.Add("Aviso: único subkey debe ser la principal CLSID");
							}
							SystemInfo.ScanRegistryKey(crossLinkedRegKey, 1, lines, true, defaultEntry, string.Empty);
							// This is the same server name as otherServerName in the primary
							// series; a value under it is reported as a warning.
							string serverKey = (sameBit ? "InprocServer32" : "LocalServer32");
							if (!string.IsNullOrEmpty(SystemInfo.ScanRegistryKey(crossLinkedRegKey, 1, lines, false, serverKey, string.Empty)))
							{
								lines.Add("Aviso: " + serverKey + " no debe tener un valor.");
								lines.Add("Si dispusiera de un valor activo podrían producirse errores en la aplicación que lo utilice.");
							}
							crossLinkedRegKey.Close();
						}
					}
					finally
					{
						if (crossLinkedRegKey != null)
						{
							crossLinkedRegKey.Dispose();
						}
					}
				}
				lines.Add(string.Empty);
			}
		}
		catch (Exception ex)
		{
			// The message includes the exception type. A throw from the primary series skips every
			// later step, including the whole cross-bit series.
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Mensaje: " + ex.Message);
			lines.Add(string.Empty);
		}
	}

	/// <summary>
	/// Returns the key name shown in the report. On 64-bit Windows, a key opened in the 32-bit view
	/// gets Wow6432Node after the hive name. For example, "HKEY_CLASSES_ROOT\CLSID\{x}" becomes
	/// "HKEY_CLASSES_ROOT\Wow6432Node\CLSID\{x}".
	/// </summary>
	private static string GetViewName(RegistryKey key)
	{
		if (!Environment.Is64BitOperatingSystem)
		{
			return key.Name;
		}
		if (key.View == RegistryView.Registry64 || key.View == RegistryView.Default)
		{
			return key.Name;
		}
		string name = key.Name;
		int separator = name.IndexOf('\\');
		// A name with no backslash, or one starting with a backslash, is returned unchanged.
		if (separator <= 0)
		{
			return key.Name;
		}
		name = name.Substring(0, separator) + "\\Wow6432Node\\" + name.Substring(separator + 1);
		return name;
	}

	/// <summary>
	/// Finds classId\Insertable and verifies that its default value, before any '/' switches, names
	/// an existing file. Returns true only in that case. crossBit reports which view supplied the
	/// key.
	/// </summary>
	private static bool CheckClassServer(string classId, ref bool crossBit, List<string> lines)
	{
		crossBit = false;
		RegistryKey registryKey = null;
		bool result = false;
		string insertableKey = classId + "\\Insertable";
		lines.Add("ClassID bit check");
		try
		{
			if (Environment.Is64BitOperatingSystem)
			{
				string line = "Serie 2 (cross) " + insertableKey;
				// On 64-bit Windows the flag-false open is tried first and logged as "Serie 2".
				// Finding the key there sets crossBit to true. On 32-bit Windows this block is
				// skipped and crossBit stays false.
				registryKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, insertableKey, false);
				line += ((registryKey != null) ? " encontrada." : " no encontrada.");
				lines.Add(line);
				crossBit = registryKey != null;
			}
			// Fallback with the flag set to true, used when the first open was skipped or found
			// nothing.
			if (registryKey == null)
			{
				string line = "Serie 1 (mismo bit) " + insertableKey;
				registryKey = SystemInfo.OpenRegistryKey(RegistryHive.ClassesRoot, insertableKey, true);
				line += ((registryKey != null) ? " encontrada." : " no encontrada.");
				lines.Add(line);
			}
			if (registryKey != null)
			{
				// A non-string value makes the cast throw InvalidCastException, which the catch
				// below reports.
				string serverPath = (string)registryKey.GetValue("");
				// An empty or whitespace value leaves result false with no error line beyond the
				// found line.
				if (!string.IsNullOrWhiteSpace(serverPath))
				{
					lines.Add("Valor Serie 1: " + serverPath);
					serverPath = serverPath.Trim();
					// Keeps the text before the first '/'. "C:\x\app.exe /automation" becomes
					// "C:\x\app.exe". A value made only of slashes leaves an empty array, so
					// indexing throws and the catch reports it.
					serverPath = serverPath.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
					lines.Add("Valor de ruta final: " + serverPath);
					result = File.Exists(serverPath);
					if (!result)
					{
						// A missing file is turned into an exception so that the catch writes the
						// path into the error line. result stays false.
						throw new FileNotFoundException("Archivo no encontrado", serverPath);
					}
				}
			}
		}
		catch (Exception ex)
		{
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Mensaje: " + ex.Message);
		}
		finally
		{
			// The finally block closes the key on every path, including the exceptions thrown
			// above.
			if (registryKey != null)
			{
				registryKey.Close();
				registryKey.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// Checks both hives and returns true when either hive reports a problem. For example,
	/// HKEY_CURRENT_USER returning true and HKEY_LOCAL_MACHINE returning false makes found true.
	/// Both hive checks always run before the result is combined.
	/// </summary>
	private static bool CheckExtensions(string title, string name, List<string> lines)
	{
		SystemInfo.AddHeading(lines, 3, "Verificación de subclase " + title);
		bool currentUserClean = CheckExtensionsInHive(title, name, RegistryHive.CurrentUser, lines);
		bool localMachineClean = CheckExtensionsInHive(title, name, RegistryHive.LocalMachine, lines);
		bool found = !(currentUserClean & localMachineClean);
		if (found)
		{
			lines.Add("Se han encontrado “addins” de Explorer que pueden provocar un mal funcionamiento. Consulte la lista para mas información.");
			return found;
		}
		lines.Add("No se han encontrado ningún “addins” de Explorer que puedan provocar un mal funcionamiento.");
		return found;
	}

	/// <summary>
	/// Returns false when a matching extension value contains "KEYWORD" or when any exception
	/// occurs. Otherwise it returns true.
	/// </summary>
	private static bool CheckExtensionsInHive(string title, string name, RegistryHive hive, List<string> lines)
	{
		bool result = true;
		RegistryKey registryKey = null;
		try
		{
			// The do-while sets the number of passes. On 64-bit Windows the flag runs false and
			// then true, giving two views. On 32-bit Windows it starts true, flips to false after
			// one pass, and the loop ends.
			bool registry64 = !Environment.Is64BitOperatingSystem;
			do
			{
				using (registryKey = SystemInfo.OpenRegistryKey(hive, "Software\\Microsoft\\Internet Explorer\\Extensions\\", registry64))
				{
					if (registryKey != null)
					{
						string[] valueNames = registryKey.GetValueNames();
						if (valueNames.Length != 0)
						{
							// Only the first value name containing name, ignoring case, is
							// examined. For example, "WinSock" matches "winsock-helper".
							string extension = valueNames.FirstOrDefault((string valueName) => valueName.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) >= 0);
							if (!string.IsNullOrEmpty(extension))
							{
								// The value is read again through SystemInfo.ReadRegistryValue
								// with the same hive, path and flag as the opened key.
								string extensionValue = SystemInfo.ReadRegistryValue(hive, "Software\\Microsoft\\Internet Explorer\\Extensions\\", extension, registry64);
								if (!string.IsNullOrEmpty(extensionValue))
								{
									lines.Add(" - Clave del registro: " + registryKey.Name);
									lines.Add("    '" + extension + "' = '" + extensionValue);
									lines.Add(string.Empty);
									// Uppercasing with the invariant culture makes any casing of
									// "keyword" match.
									if (extensionValue.ToUpperInvariant().Contains("KEYWORD"))
									{
										lines.Add("ERROR: " + title + " Explorer Extension contenía texto 'KEYWORD'");
										lines.Add("Puede ser realmente peligroso para el PC! ");
										lines.Add(string.Empty);
										result = false;
									}
								}
							}
						}
						registryKey.Close();
					}
				}
				registry64 = !registry64;
			}
			while (registry64);
		}
		catch (Exception ex)
		{
			// Any exception marks the hive as failing, so CheckExtensions reports that add-ins
			// were found.
			lines.Add("Pueden existir errores en el registro " + ex.GetType().Name + " Mensaje: " + ex.Message);
			result = false;
		}
		return result;
	}
}
