using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

internal sealed partial class ToolchainDetector
{
    public static List<FolderItem> ListedEntries;		// Demais instalações detectadas.
    public static List<FolderItem> ScannedEntries;		// Lista das instalações de sistema detectadas.

    // Arquivos que são ignorados na comparação.
    private static readonly string[] IgnoredFiles = new string[] { "CPF.EXE", "FISUTIL.EXE", "SETUP.EXE", "UNINST.EXE" };

	/// <summary>
	/// Verifica todas as instalações do TORREZO existentes no computador.
	/// </summary>
	/// <returns>Os erros, alertas e outras mensagens que devem ser apresentadas ao usuário</returns>
	public static string[] BuildReport()
    {
        List<string> linhas = new List<string>();

		// Verifica as instalações de sistema (32 ou 64 bits).
		SystemInfo.AddHeading(linhas, 1, "Verificando instalações em um dos sistemas Windows (32 ou 64 bits)...");
		// FindInstallerEntries returns null when any exception occurs while reading, which
		// discards the entries found so far. The empty list keeps the Count checks below from
		// throwing.
		ScannedEntries = FindInstallerEntries() ?? new List<FolderItem>();
		SystemInfo.AddHeading(linhas, 2, "Instalações de sistema detectadas: ");
		ListEntries(ScannedEntries, linhas, "sistema");

		// Verifica as demais instalações que não são de sistema.
		ListedEntries = FindRegisteredEntries();
		SystemInfo.AddHeading(linhas, 2, "Outras instalações detectadas: ");
		ListEntries(ListedEntries, linhas, "outros sistema");

		// With nothing found the report ends here, so neither ReportWriter.DoEvents nor the duplicate
		// check runs.
		if (ScannedEntries.Count == 0 && ListedEntries.Count == 0)
        {
			return linhas.ToArray();
		}
		ReportWriter.DoEvents();

		// Verifica instalações com o mesmo nome em locais diferentes.
		CheckDuplicates(ListedEntries, ScannedEntries, linhas);

		// Retorna a lista de mensagens.
		string[] mensagens = linhas.ToArray();
		// ToArray copies the lines, so clearing linhas leaves the returned array intact.
		linhas.Clear();

		return mensagens;
	}

	/// <summary>
	/// Emite os erros, alertas e outras mensagens de verificação do(s) cliente(s) TORREZO em cada um dos <paramref name="clientes"/> passados.
	/// </summary>
	/// <param name="clientes">Instalações de clientes TORREZO que serão verificadas</param>
	/// <returns>Os erros, alertas e outras mensagens que devem ser apresentadas ao usuário</returns>
	public static string[] ReportEntries(List<FolderItem> clientes)
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Verificando versões do TORREZO instaladas no equipamento...");
        foreach (FolderItem cliente in clientes)
        {
            SystemInfo.AddHeading(linhas, 2, "Analisando " + cliente.Descricao);
            // Kinds without a case here, including Unknown, get only the heading and no check.
            switch (cliente.Tipo)
            {
                case EntryKind.Version30:
                    CheckVersion30(cliente, linhas);
                    break;
                case EntryKind.Version31:
                    CheckVersion31(cliente, linhas);
                    break;
                case EntryKind.Cloud:
                    CheckCloud(cliente, linhas);
                    break;
                case EntryKind.Version25:
                    CheckVersion25(cliente, linhas);
                    break;
                case EntryKind.Firebird:
                    CheckFirebird(cliente, linhas);
                    break;
                case EntryKind.WebService:
                    CheckWebService(cliente, linhas);
                    break;
                case EntryKind.ThinWebService:
                    CheckThinWebService(cliente, linhas);
                    break;
                case EntryKind.App:
                    CheckApp(cliente, linhas);
                    break;
            }
        }

		SystemInfo.AddHeading(linhas, 2, "Detectando versão do Configura BDE.exe...");
		ReportWriter.DoEvents();
		// These calls pass null instead of an installation and run once, after every installation
		// has been checked.
		SystemInfo.CheckFiles(null, linhas, ComponentKeys.ConfiguraBdeIni, true, false);

		SystemInfo.AddHeading(linhas, 2, "Detectando versão do FisUtil.exe...");
		ReportWriter.DoEvents();
        SystemInfo.CheckFiles(null, linhas, ComponentKeys.FisUtilIni, true, false);

		ReportWriter.DoEvents();
        SystemInfo.CheckFiles(null, linhas, ComponentKeys.TempLogs, false, false);

		ReportWriter.DoEvents();
        SystemInfo.CheckFiles(null, linhas, ComponentKeys.AppDataLogs, false, true);

		ReportWriter.DoEvents();
        SystemInfo.CheckFiles(null, linhas, ComponentKeys.PowerSoftIni, true, false);

		ReportWriter.DoEvents();
        SystemInfo.CheckFiles(null, linhas, ComponentKeys.ProgramDataTxt, false, false);

		// Retorna as mensagens
		string[] mensagens = linhas.ToArray();
        linhas.Clear();
        return mensagens;
    }

	/// <summary>
	/// Emite em forma de tabela as instalações detectadas.
	/// </summary>
	/// <param name="clientes">Instalações que serão listadas</param>
	/// <param name="mensagens">Mensagens emitidas na verificação das instalações de TORREZO no equipamento</param>
	/// <param name="titulo">Título da seção de instalações de acordo com o local onde as instalações foram detectadas</param>
	private static void ListEntries(List<FolderItem> clientes, List<string> mensagens, string titulo)
    {
        // An empty list yields a single line instead of a table.
        if (clientes.Count == 0)
        {
            mensagens.Add("Não há instalações como " + titulo + Environment.NewLine);
            return;
        }
        // Columns are left-aligned and padded to 40, 15 and 80 characters. Longer values are not
        // cut, so they push the later columns to the right.
        mensagens.Add(string.Format("{0,-40}   {1,-15}   {2,-80}", "APLICAÇÃO", "VERSÃO", "LOCAL DA INSTALAÇÃO"));
        mensagens.Add(string.Format("{0,-40}   {1,-15}   {2,-80}", new string('-', 40), new string('-', 15), new string('-', 80)));
        foreach (FolderItem cliente in clientes)
        {
            mensagens.Add(string.Format("{0,-40}   {1,-15}   {2,-80}", cliente.Descricao, cliente.Versao, cliente.Caminho));
        }
    }

    /// <summary>
    /// Verifica se há instalações com o mesmo nome que estão em locais diferentes.
    /// </summary>
    /// <param name="clientes">Instalações que serão verificadas</param>
    /// <param name="clientesSistema">Instalações de sistema com as quais são comparadas</param>
    /// <param name="alertas">Resultado da verificação em que serão adicionados os alertas</param>
    private static void CheckDuplicates(List<FolderItem> clientes, List<FolderItem> clientesSistema, List<string> alertas)
    {
        foreach (FolderItem cliente in clientes)
        {
            // Only 3.0 entries from the registry list are compared against the system
            // installations; other kinds are never alerted.
            if (cliente.Tipo == EntryKind.Version30)
            {
                bool mesmoNome = false;
                bool outroLocal = false;
                foreach (FolderItem cliente2 in clientesSistema)
                {
                    // Names match ignoring case, but folders are compared with exact ordinal
                    // equality. Two paths that differ only in letter case therefore count as
                    // different locations.
                    if (string.Compare(cliente2.Descricao.ToUpperInvariant(), cliente.Descricao.ToUpperInvariant(), true) == 0)
                    {
                        mesmoNome = true;
                        // A system entry with no folder never counts as another location, and one
                        // differing folder is enough to raise the alert.
                        if (!string.IsNullOrEmpty(cliente2.Caminho) && cliente.Caminho != cliente2.Caminho)
                        {
                            outroLocal = true;
                            break;
                        }
                    }
                }

                if (mesmoNome && outroLocal)
                {
                    alertas.Add("Não execute a versão " + cliente.Descricao + " enquanto as versões do sistema estiverem abertas");
                }
            }
        }
    }

    /// <summary>
    /// Verifica a instalação na 3.0.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckVersion30(FolderItem cliente, List<string> mensagens)
    {
        // Verifica se o diretório da instalação é compatível e se a pasta existe no sistema de arquivos.
        bool estaInstalado = CheckFolder(cliente, mensagens);
        if (estaInstalado)
        {
            // Verifica o Arquivo de configuração.
            string arquivoConf = Path.Combine(cliente.Caminho, "Conf.sys");

			// Verifica o arquivo indicado na instalação.
			string arquivoPDB = Path.Combine(cliente.Caminho, cliente.Arquivo);

			// Verifica se os dois arquivos existem.
			estaInstalado = File.Exists(arquivoConf) && File.Exists(arquivoPDB);
            if (!estaInstalado)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Verifique se os arquivos de configuração \"" + arquivoConf + "\" e \"" + arquivoPDB);
                mensagens.Add("Esses arquivos são indispensáveis para o adequado funcionamento do sistema. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }

			// Verifica se há permissão de escrita na pasta da instalação.
			if (estaInstalado)
            {
                // Each later step runs only while every earlier one succeeded. The write test
                // comes before the upgrader because the upgrader run deletes and creates
                // ResultadoUpgrader.txt and may write Nucleus32.dll in this folder.
                estaInstalado = CheckWritePermission(cliente, mensagens);
            }

			// Executa o Upgrader.
			if (estaInstalado)
            {
                estaInstalado = RunUpgrader(cliente, mensagens);
            }

			// Compara os componentes compartilhados.
			if (estaInstalado)
            {
                CheckSharedComponents(cliente, mensagens);
            }

			// Informa o arquivo de instalação do MSSQL Server que estiver na instalação do cliente.
			if (estaInstalado)
            {
                if (cliente.GetBanco() == "MSSQLSERVER" || cliente.GetBanco() == "SQLEXPRESS")
                {
                    // This notice only adds messages and never changes estaInstalado.
                    string chkMSSql = Path.Combine(cliente.GetPastaInstalador(), "SQLEXPRESS.msi");
                    if (File.Exists(chkMSSql))
                    {
                        mensagens.Add("ATENÇÃO: Instalador do MSSQL Server presente na instalação.");
                        mensagens.Add("Arquivo de instalação do MSSQL Server detectado: " + chkMSSql);
                        mensagens.Add(string.Empty);
                    }
                }
			}

			// Verifica os componentes da instalação.
			if (estaInstalado)
            {
                SystemInfo.CheckFiles(cliente, mensagens, ComponentKeys.ConfSys, true, false);
                SystemInfo.CheckFiles(cliente, mensagens, ComponentKeys.ExesIni, true, false);
                SystemInfo.CheckFiles(cliente, mensagens, ComponentKeys.InstallationLogs, false, false);
                SystemInfo.CheckFiles(cliente, mensagens, ComponentKeys.AdgdprSys, true, false);
                SystemInfo.CheckFiles(cliente, mensagens, ComponentKeys.ExesLogs, false, false);

				// When GetBanco() returns "PowerSoft-3.0", only UpgraderDev.exe is required. Otherwise
				// the upgrader name depends on whether GetBanco() names one of the two MSSQL instances.
				if (cliente.GetBanco() != "PowerSoft-3.0")
                {
                    string camUpgrader;
                    if (cliente.GetBanco() == "MSSQLSERVER" || cliente.GetBanco() == "SQLEXPRESS")
                    {
                        camUpgrader = Path.Combine(cliente.Caminho, "UpgraderSQL.exe");
                    }
                    else
                    {
                        camUpgrader = Path.Combine(cliente.Caminho, "Upgrader.exe");
                    }
                    // &= does not short-circuit, so both files are always checked and each gets
                    // its own messages, even when an earlier one is missing.
                    estaInstalado &= SystemInfo.CheckFile(camUpgrader, mensagens, true, false);

                    camUpgrader = Path.Combine(cliente.Caminho, "VideoHelps.exe");
                    estaInstalado &= SystemInfo.CheckFile(camUpgrader, mensagens, true, false);
                }
                else
                {
					string camUpgrader = Path.Combine(cliente.Caminho, "UpgraderDev.exe");
					estaInstalado &= SystemInfo.CheckFile(camUpgrader, mensagens, true, false);
				}
			}
        }

        // The result is kept on the entry in Completa as well as returned.
        cliente.Completa = estaInstalado;
        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação na 3.1.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckVersion31(FolderItem cliente, List<string> mensagens)
    {
        // Completa starts false, so a failed CheckFolder leaves the entry marked incomplete.
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // &= evaluates both File.Exists calls, and a single message covers either file
            // missing.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "Nucleus32.dll"));
            cliente.Completa &= File.Exists(Path.Combine(cliente.Caminho, "CPF.EXE"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
            else
            {
                // Verifica se variável de ambiente APPDATA existe.
                string diretorioLogUsuario = null;
                // APPDATA is read only when PathValidator.IsUnderProgramFiles accepts the folder. Otherwise the
                // DEBUG hint below is shown.
                if (PathValidator.IsUnderProgramFiles(cliente.Caminho))
                {
                    diretorioLogUsuario = Environment.GetEnvironmentVariable("APPDATA");
                }

                // Se há variável de ambiente APPDATA, imprima as mensagens abaixo.
                if (!string.IsNullOrWhiteSpace(diretorioLogUsuario))
                {
                    mensagens.Add("Há configurações particulares com a variável de ambiente \"APPDATA\" em: " + diretorioLogUsuario);
                }
                else
                {
                    mensagens.Add(@"Execute o sistema em modo DEBUG para verificar se há configurações particulares com a variável de ambiente ""APPDATA"".");
                }
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação na Cloud.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckCloud(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Nucleus32.dll e Exesql.dll existem na instalação.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "Nucleus32.dll"));
            cliente.Completa &= File.Exists(Path.Combine(cliente.Caminho, "Exesql.dll"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação na 2.5.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckVersion25(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Verifica se o arquivo existe na instalação.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "CNFWINU32.dll"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação na dev APP.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckApp(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Verifica se o Singular.OleDb.dll está na instalação do cliente.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "Singular.OleDb.dll"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação na dev Firebird.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckFirebird(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Verifica se o CrystalReports9_FB.dll do Firebird está na instalação do cliente.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "CrystalReports9_FB.dll"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação no webservice TORREZO original.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckWebService(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Verifica se o executável está na instalação do cliente.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "FisLoja.exe"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica a instalação no webservice TORREZO intermediário (mais "fino").
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação está ou não completa.</returns>
    private static bool CheckThinWebService(FolderItem cliente, List<string> mensagens)
    {
        cliente.Completa = false;

		// Verifica se a pasta não é inválida e se existe.
		if (CheckFolder(cliente, mensagens))
        {
            // Verifica se o executável está na instalação do cliente.
            cliente.Completa = File.Exists(Path.Combine(cliente.Caminho, "FisLoja.exe"));
            if (!cliente.Completa)
            {
                // Adiciona alerta.
                mensagens.Add("ATENÇÃO: Instalação do " + cliente.Descricao);
                mensagens.Add("Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico.");
            }
        }

        return cliente.Completa;
    }

    /// <summary>
    /// Verifica se a pasta da instalação é válida e imprime os cabeçalhos da verificação de uma instalação.
    /// </summary>
    /// <param name="cliente">Instalação que está sendo verificada.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se a instalação é válida.</returns>
    private static bool CheckFolder(FolderItem cliente, List<string> mensagens)
    {
        // Caso a pasta da instalação seja inválida.
        if (string.IsNullOrEmpty(cliente.Caminho))
        {
            // A null or empty folder is caught before Directory.Exists, so the message says the
            // folder is invalid rather than not found.
            mensagens.Add("ATENÇÃO: Instalação com pasta de instalação inválida.");
            return false;
        }

        // Verifica se a pasta da instalação não existe.
        if (!Directory.Exists(cliente.Caminho))
        {
            mensagens.Add("ATENÇÃO: Pasta de instalação não encontrada: " + cliente.Caminho);
            return false;
        }

        mensagens.Add("Pasta de instalação: " + cliente.Caminho);

        // Imprime a versão caso esteja preenchida.
        if (!string.IsNullOrWhiteSpace(cliente.Versao))
        {
            mensagens.Add("Pasta Exes: " + cliente.Versao);
        }

        return true;
    }

    /// <summary>
    /// Localiza alguma instalação Aplicações Três.
    /// </summary>
    /// <returns>Instalações do Aplicações Três no equipamento.</returns>
    private static List<FolderItem> FindRegisteredEntries()
    {
		List<FolderItem> instalacoes = new List<FolderItem>();

		FolderItem instalacaoAplicacoes3;		// Instalação corrente de Aplicações Três.
		List<string> mensagens = new List<string>();		// Linhas lidas do Registro do Windows.
		string linhaMensagemTrim;			// Mensagem com os espaços no início e no fim removidos.
		int i;					// Controle do loop.
		int j;					// Controle do loop interno.

		RegistryKey chave = null;		// Chave do Registro do Windows.

		// Lê as chaves do Registro do Windows.
		chave = SystemInfo.OpenRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\PowerSoft", true);
        // HKLM, HKCU and the 32-bit view of HKLM all feed one list of lines, so a key present
        // under more than one root yields one entry per root.
        if (chave != null)
        {
            SystemInfo.ScanRegistryKey(chave, 1, mensagens, true, null, null);
            chave.Close();
        }
        chave = SystemInfo.OpenRegistryKey(RegistryHive.CurrentUser, @"Software\PowerSoft", true);
        if (chave != null)
        {
            SystemInfo.ScanRegistryKey(chave, 1, mensagens, true, null, null);
            chave.Close();
        }
        chave = SystemInfo.OpenRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\PowerSoft", true);
        if (chave != null)
        {
            SystemInfo.ScanRegistryKey(chave, 1, mensagens, true, null, null);
            chave.Close();
        }

		// Transforma as linhas lidas em instalações do TORREZO.
		for (i = 0; i < mensagens.Count; i++)
        {
            // Pega a chave encontrada.
            linhaMensagemTrim = mensagens[i].Trim();

            // Caso seja uma linha de chave do Registro do Windows.
            if (linhaMensagemTrim.StartsWith(@"["))
            {
                // Cria um objeto TORREZO que será anexado em instalacoes.
                instalacaoAplicacoes3 = new FolderItem
                {
                    Descricao = linhaMensagemTrim.Substring(1).Trim(),
                    Tipo = EntryKind.Unknown,
                    AdgdprPresente = false
                };

                // Procura as informações da chave.
                for (j = i + 1; j < mensagens.Count; j++)
                {
                    // Realiza o trim.
                    linhaMensagemTrim = mensagens[j].Trim();

                    // Caso seja outra chave, quebra.
                    if (linhaMensagemTrim.StartsWith(@"["))
                    {
                        // The next key line ends this key's values.
                        break;
                    }

                    // Divide em no maximo 2 pedaços e trabalha o primeiro naquilo que importa.
                    string[] linhaChave = linhaMensagemTrim.Split(new char[] { '=' }, 2);
                    if (linhaChave.Length > 1)
                    {
                        string restoLinhaMensagemTrim_1 = linhaChave[0].Trim();
                        string restoLinhaMensagemTrim_2 = linhaChave[1].Trim();

						// Pega o caminho da instalação.
						if (restoLinhaMensagemTrim_1 == "PathName")
                        {
                            instalacaoAplicacoes3.Tipo = EntryKind.Version30;
                            // The StartsWith tests run in order and the first match wins. Every
                            // PathName line sets Version30 first, and only the two webservice
                            // branches replace it.
                            if (instalacaoAplicacoes3.Descricao.StartsWith(@"SQLEXPRESS"))
                            {
                                // The folder is the PathName value joined with the key name minus
                                // its first 3 characters, by plain string concatenation with no
                                // separator added. For a key "SQLEXPRESS_X" the appended part is
                                // "EXPRESS_X". GetFullPath then normalises the result and throws
                                // on characters that are invalid in a path.
                                instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2 + instalacaoAplicacoes3.Descricao.Substring(3));
                                instalacaoAplicacoes3.PastaExes = Path.GetFullPath(Path.Combine(instalacaoAplicacoes3.Caminho, "EXES"));
                                instalacaoAplicacoes3.Arquivo = "PDBADGer.SQL";
                            }

							// Caminho de uma versão de produção 
							else if (instalacaoAplicacoes3.Descricao.StartsWith(@"PowerSoft_MSSQL_3.0"))
							{
								// This is the same join as above but drops 5 characters, so for
								// "PowerSoft_MSSQL_3.0" the appended part is "Soft_MSSQL_3.0".
								instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2 + instalacaoAplicacoes3.Descricao.Substring(5));
								instalacaoAplicacoes3.PastaExes = Path.GetFullPath(Path.Combine(instalacaoAplicacoes3.Caminho, "EXES"));
								instalacaoAplicacoes3.Arquivo = "PDBADGer.SQL";
							}

							// Caminho de uma versão de produção 
							else if (instalacaoAplicacoes3.Descricao.StartsWith(@"PowerSoft0_3.0"))
							{
								instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2 + instalacaoAplicacoes3.Descricao.Substring(5));
								instalacaoAplicacoes3.PastaExes = Path.GetFullPath(Path.Combine(instalacaoAplicacoes3.Caminho, "EXES"));
								instalacaoAplicacoes3.Arquivo = "PDBADGer.TXT";
							}

							// Caminho de uma versão do webservice.
							else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.0 - Cloud"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.WebService;
                                instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2);
                                // For webservice entries the EXES folder is the installation
                                // folder itself, not a subfolder of it.
                                instalacaoAplicacoes3.PastaExes = instalacaoAplicacoes3.Caminho;
                                instalacaoAplicacoes3.Arquivo = "FisLoja.exe";
                            }

							// Caminho de uma versão usada com o Webservice "fino".
							else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.0 - RPAWS (Fino)"))
							{
								instalacaoAplicacoes3.Tipo = EntryKind.ThinWebService;
								instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2);
								instalacaoAplicacoes3.PastaExes = instalacaoAplicacoes3.Caminho;
								instalacaoAplicacoes3.Arquivo = "FisLoja.exe";
							}

							// As demais versões.
							else
                            {
                                instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2);
                                instalacaoAplicacoes3.PastaExes = Path.GetFullPath(Path.Combine(instalacaoAplicacoes3.Caminho, @"EXES"));
                                // The executable name comes from characters 2 to 4 of the key
                                // name, so a key "xxFISabc" gives "FISLoja.exe". Key names shorter
                                // than 5 characters make Substring throw, and nothing in this
                                // method catches it.
                                instalacaoAplicacoes3.Arquivo = instalacaoAplicacoes3.Descricao.Substring(2, 3) + "Loja.exe";

								// Corrige para Modinha.
								if (instalacaoAplicacoes3.Arquivo == "MODLoja.exe")
								{
									instalacaoAplicacoes3.Arquivo = "ModLoja.exe";
								}
							}
                        }

						// Caminho do pacote de instalação.
						else if (restoLinhaMensagemTrim_1 == "PackagePath")
                        {
                            instalacaoAplicacoes3.Caminho = Path.GetFullPath(restoLinhaMensagemTrim_2);
                            // PackagePath overwrites any folder already set from PathName in the
                            // same key, so when both values exist the one listed later decides Caminho.
                            // Names that match none of the prefixes below keep their current kind,
                            // which is Unknown when no PathName line was read.
                            if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.0 DEV"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.Version31;
                                PathValidator.IsUnderProgramFiles(instalacaoAplicacoes3.Caminho);
                            }
                            else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.1 DEV"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.Cloud;
                            }
                            else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.0 Firebird"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.Version25;
                            }
                            else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.2 DEV"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.Firebird;

								// Relaciona com uma instalação anterior já encontrada.
								instalacaoAplicacoes3.Caminho = instalacoes.FirstOrDefault(ie => ie.Descricao.Contains("PowerSoft-3.0") ||
                                    ie.Descricao.Contains("PowerSoft0_3.0") ||
                                    ie.Descricao.Contains("PowerSoft_MSSQL_3.0") ||
                                    ie.Descricao.Contains("PowerSoft-3.1")
                                )?.Caminho;
                            }
                            else if (instalacaoAplicacoes3.Descricao.StartsWith("PowerSoft-3.0 - Primavera"))
                            {
                                instalacaoAplicacoes3.Tipo = EntryKind.App;
                            }
                        }

                        // Pega a versão.
                        else if (restoLinhaMensagemTrim_1 == "Versao")
                        {
                            // Whether Versao is skipped depends on line order. It is ignored only
                            // if the PackagePath line that sets Version25 came first, and Build
                            // replaces it only when Build comes after.
                            if (instalacaoAplicacoes3.Tipo != EntryKind.Version25)
                            {
                                instalacaoAplicacoes3.Versao = restoLinhaMensagemTrim_2;
                            }
                        }

						// Pega o número de build da versão 2.5.
						else if (restoLinhaMensagemTrim_1 == "Build" && instalacaoAplicacoes3.Tipo == EntryKind.Version25)
                        {
                            instalacaoAplicacoes3.Versao = restoLinhaMensagemTrim_2;
                        }
                    }
                }

                // j stops at the next "[" line or at the end of the list, so setting i to j - 1
                // lets the outer i++ land exactly on the next key line. No key's values are read
                // twice and no key is skipped.
                i = j - 1;

                // Caso tenha pasta válida, preenche o caminho do arquivo que indica que está ativa a PDB do Adager.
                if (instalacaoAplicacoes3.Tipo == EntryKind.Version30 && !string.IsNullOrEmpty(instalacaoAplicacoes3.PastaExes))
                {
                    string camArqAdGdPrBkp = Path.Combine(instalacaoAplicacoes3.PastaExes, "ADGDPR.SYS");
                    instalacaoAplicacoes3.AdgdprPresente = File.Exists(camArqAdGdPrBkp);
                }

                // Adiciona como instalação encontrada.
                instalacoes.Add(instalacaoAplicacoes3);
            }
        }
		// Ordena as instalações encontradas.
		EntryComparer comparacao = new EntryComparer();
        instalacoes.Sort(comparacao);

		// Retorna as instalações.
		return instalacoes;
    }

    /// <summary>
    /// Faz upgrade da versão 3.0.
    /// </summary>
    /// <param name="cliente">Instalação do cliente.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se o processo de atualização falhou ou não.</returns>
    private static bool RunUpgrader(FolderItem cliente, List<string> mensagens)
    {
        string nomeUpgrader;
        string nomeNucleus = null;
        string chkCamUpgrader;
        Process processo;
        bool haArquivosBase = true;		// Indica se o Upgrader precisa ser restaurado.

        // Inicia uma área de mensagens.
        SystemInfo.AddHeading(mensagens, 4, "Executando upgrade da versão...");

		// Verifica se o Upgrader existe.
		nomeUpgrader = Path.Combine(cliente.Caminho, cliente.Arquivo);
        if (!File.Exists(nomeUpgrader))
        {
            mensagens.Add("O Upgrader não existiu no diretório de trabalho: " + nomeUpgrader);
            mensagens.Add(string.Empty);
            return false;
        }

		// Caso a versão do arquivo seja anterior à 2.25, precisa restaurar o Nucleus32.dll.
		FileVersionInfo info = FileVersionInfo.GetVersionInfo(nomeUpgrader);
        if (!string.IsNullOrWhiteSpace(info.FileVersion))
        {
            System.Version versao;
            if (System.Version.TryParse(info.FileVersion, out versao))
            {
                haArquivosBase = versao < new System.Version(2, 25, 0, 0);
            }
        }

        // Restaura o Nucleus32.dll.
        if (haArquivosBase)
        {
            nomeNucleus = Path.Combine(cliente.Caminho, @"TORREZO\Nucleus32.dll");
            if (!SystemInfo.WriteBytesToFile(Resources.GetBytes(), nomeNucleus))
            {
                mensagens.Add("Não foi possível restaurar o Nucleus32.dll para verificar se precisa ser atualizado.");
                mensagens.Add(string.Empty);
                return false;
            }
        }

		// Apaga o resultado do Upgrader.
		chkCamUpgrader = Path.Combine(cliente.Caminho, "ResultadoUpgrader.txt");
        // The previous result file is removed first, so its presence after the run can only come
        // from this run. If it cannot be removed, the upgrader is not started.
        try
        {
            if (File.Exists(chkCamUpgrader))
            {
                File.Delete(chkCamUpgrader);
            }
        }
        catch (Exception)
        {
            // Arquivo que sera criado existe e nao pode ser apagado.
            mensagens.Add("Não foi possível remover o resultado do processo de atualização " + chkCamUpgrader);
            mensagens.Add(string.Empty);
            return false;
        }

		// Chama o Upgrader.
		try
        {
            using (processo = new Process())
            {
                // Configura a instancia do processo.
                processo.StartInfo.FileName = nomeUpgrader;
                processo.StartInfo.Arguments = string.Empty;
                processo.StartInfo.WorkingDirectory = cliente.Caminho;

				// Executa o comando e espera a sua conclusão.
                processo.Start();
                // This blocks with no timeout until the process exits. The exit code is not read;
                // success is judged only by the result file below.
                processo.WaitForExit();
                processo.Close();
            }
        }
        catch (Exception)
        {
            // Caso a chamada ao Upgrader falhe.
            mensagens.Add("Não foi possível executar: " + nomeUpgrader);
            mensagens.Add(string.Empty);
            return false;
        }

		// Verifica se o arquivo resultado do upgrader existe.
		if (!File.Exists(chkCamUpgrader))
        {
            // Arquivo que deveria ser criado no fim do processo não existiu.
            mensagens.Add("Não foi possível localizar o resultado do processo de atualização " + chkCamUpgrader);
            mensagens.Add(string.Empty);
            return false;
        }

		// Caso o arquivo resultado do upgrader exista, pegar o resultado do upgrader.
		mensagens.AddRange(SystemInfo.ReadFileLines(chkCamUpgrader, true, false));

		// Elimina o arquivo de resultado e o arquivo restaurado.
		try
        {
            // Arquivo temporário que guarda o resultado do Upgrader.
            File.Delete(chkCamUpgrader);

            // Se o Nucleus32.dll foi restaurado.
            if (haArquivosBase)
            {
                // Failures while deleting are ignored, and the method still returns true.
                File.Delete(nomeNucleus);
            }
        }
        catch (Exception)
        {
            // OK. Em caso de falha na remoção, deixa os arquivos lá, pois não causa problemas.
        }

        return true;
    }

    /// <summary>
    /// Compara os componentes compartilhados com os da instalação.
    /// </summary>
    /// <param name="cliente">Instalação do cliente.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se foram encontrados componentes a atualizar.</returns>
    private static bool CheckSharedComponents(FolderItem cliente, List<string> mensagens)
    {
        // Inicia uma área de mensagens.
        SystemInfo.AddHeading(mensagens, 4, "Checando A_3_4R999Dist.dll da 3.0 e do APP para atualizar...");

		// Diretorios onde podem estar os componentes x86.
        string comumMsAppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), @"Microsoft Shared");
        string comumOleDbDir = Path.Combine(comumMsAppDir, @"OFFICE11");
		// The comparisons below are joined with the non-short-circuit |, so every folder and
		// pattern is compared and reports its files even after an earlier match.
		string dirMsAccess = Path.Combine(comumMsAppDir, @"MSACCESS");

		// Compara os arquivos da instalação com os de cada diretório.
		bool atualiza = CompareFiles(cliente, comumMsAppDir, @"*.*", mensagens) |
                        CompareFiles(cliente, comumMsAppDir, @"*.exe", mensagens) |
                        CompareFiles(cliente, comumOleDbDir, @"*.*", mensagens) |
                        CompareFiles(cliente, comumOleDbDir, @"*.exe", mensagens) |
                        CompareFiles(cliente, dirMsAccess, @"*.*", mensagens) |
                        CompareFiles(cliente, dirMsAccess, @"*.exe", mensagens);

		// Informa se as bibliotecas foram atualizadas.
		if (atualiza)
        {
            mensagens.Add("Inseridas versões do A_3_4R999Dist de todas as instalações do TORREZO no equipamento.");
            mensagens.Add("Instale os Redistribuíveis do Visual Studio 2012 x86 / x64 e 2013 x86 / x64 se detectados para usar o Três.");
            mensagens.Add("Reinicie o sistema após instalar os Redistribuíveis.");
            mensagens.Add(string.Empty);
            return atualiza;
        }

        mensagens.Add("Não há versão anterior do A_3_4R999Dist.dll para atualizar.");
        mensagens.Add(string.Empty);
        return atualiza;
    }

    /// <summary>
    /// Compara os arquivos da pasta do TORREZO com os de mesmo nome em outra pasta e informa as versões de ambos.
    /// </summary>
    /// <param name="cliente">Instalação do cliente.</param>
    /// <param name="diretorioComparacao">Diretório de origem da comparação.</param>
    /// <param name="padrao">Parte do nome do arquivo que está sendo comparado.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações dos clientes.</param>
    /// <returns>Se algum arquivo de mesmo nome foi encontrado.</returns>
    private static bool CompareFiles(FolderItem cliente, string diretorioComparacao, string padrao, List<string> mensagens)
    {
        string componente;
        string caminhoCompleto;
        FileVersionInfo infoAntigo;
        FileVersionInfo infoNovo;
        bool encontrado = false;

		try
        {
            // Obtém todos os arquivos dentro da pasta.
            string[] arquivosBin = Directory.GetFiles(cliente.Caminho, padrao);
            foreach (string arquivoBin in arquivosBin)
            {
                // Obtém o arquivo com que comparar o qual tenha mesmo nome.
                componente = Path.GetFileName(arquivoBin).ToUpperInvariant();
                // IgnoredFiles holds upper-case names, which is why the name is upper-cased before
                // the lookup. The Windows file system ignores case, so the upper-cased name still
                // finds the file in the comparison folder.
                if (!IgnoredFiles.Contains(componente))
                {
					caminhoCompleto = Path.Combine(diretorioComparacao, componente);
					if (File.Exists(caminhoCompleto))
					{
						mensagens.Add("Necessita de atualização: " + componente);
						infoAntigo = FileVersionInfo.GetVersionInfo(arquivoBin);
						infoNovo = FileVersionInfo.GetVersionInfo(caminhoCompleto);
						mensagens.Add($"Versão atual {infoAntigo.FileVersion}");
						mensagens.Add($"Versão nova {infoNovo.FileVersion}");
						mensagens.Add(string.Empty);
						encontrado = true;
					}
				}
            }
        }
        catch (Exception)
        {
            // Em caso de erro, apenas encerra a comparação sem dar erro.
        }

        return encontrado;
    }

    /// <summary>
    /// Cria o arquivo PesqUpd.a3 na pasta corrente de instalação do Três para verificar se há permissão de escrita.
    /// </summary>
    /// <param name="cliente">Instalação atual do aplicativo.</param>
    /// <param name="mensagens">Mensagens de verificação das instalações de sistema.</param>
    /// <returns>Se conseguiu ou não criar o arquivo na pasta de instalação corrente.</returns>
    private static bool CheckWritePermission(FolderItem cliente, List<string> mensagens)
    {
        // Arquivo de Teste.
        string arquivo = Path.Combine(cliente.Caminho, "PesqUpd.a3");
        string conteudo = DateTime.UtcNow.ToString("hh:mm:ss dd/MM/yyyy");

        try
        {
            // Remove o arquivo de teste.
            if (File.Exists(arquivo))
            {
                // The old file is removed first so the write has to create a new one. Only whether
                // the write succeeds matters, not the text, and the test file is left in place
                // after success.
                File.Delete(arquivo);
            }

            // Escreve um conteúdo de texto qualquer.
            File.WriteAllText(arquivo, conteudo);
            return true;
        }
        catch (Exception)
        {
            // mensagens may be null, in which case a failure is reported only through the return
            // value.
            if (mensagens != null)
            {
                mensagens.Add("Não é possível gravar atualizações do TORREZO. Execute o sistema como Administrador com UAC ligado.");
            }
            return false;
        }
    }

    /// <summary>
    /// Verifica se a chave informada corresponde a uma instalação do TORREZO.
    /// </summary>
    /// <param name="probe">Dados da instalação que está sendo verificada.</param>
    /// <returns>Se a instalação corresponde a uma instalação do TORREZO.</returns>
    private static bool IsProductEntry(RegistryProbe probe)
    {
        // Publisher prefixes are compared ignoring case. The first InstallShield prefix uses the
        // default culture-sensitive, case-sensitive StartsWith. A null Name or Publisher throws
        // here, which makes FindInstallerEntries return null.
        bool a3 = false;

        // É uma instalação de famílias TORREZO.
        if (probe.Publisher.StartsWith("{D4A43483", StringComparison.InvariantCultureIgnoreCase) ||
            probe.Publisher.StartsWith("A3RPA", StringComparison.InvariantCultureIgnoreCase) ||
            probe.Publisher.StartsWith("PowerSoft-3.0", StringComparison.InvariantCultureIgnoreCase) ||
            probe.Name.StartsWith(@"Microsoft Shared", StringComparison.InvariantCultureIgnoreCase)
            || probe.Name.StartsWith(@"InstallShield Installation Information\{04E9DC89")
            || probe.Name.StartsWith(@"InstallShield Installation Information\{1386415B", StringComparison.InvariantCultureIgnoreCase))
        {
            a3 = true;
        }

        return a3;
    }

    /// <summary>
    /// Lista as instalações do TORREZO registradas pelo Windows Installer.
    /// </summary>
    /// <returns>As instalações encontradas, nulo em caso de falha.</returns>
    private static List<FolderItem> FindInstallerEntries()
    {
		RegistryProbe chaveInstalador;				// Nome, versão, fabricante e local da instalação.
		RegistryKey chave, subChaveAplicativo;	// Chaves sendo pesquisadas.
		List<FolderItem> instalacoes = new List<FolderItem>();// Instalações encontradas.
		chave = null;
		subChaveAplicativo = null;
		chaveInstalador = default(RegistryProbe);

		try
		{
			// Carrega o local de instalação dos softwares instalados através do Windows Installer.
			chave = SystemInfo.OpenRegistryKey(RegistryHive.Users, @"S-1-5-18\Software\Microsoft\Windows\CurrentVersion\Installer\UserData", true);
            // S-1-5-18 is the LocalSystem account's hive. The three roots are read in turn, and
            // nothing removes a product found under more than one of them.
            if (chave != null)
            {
                // Para cada instalação.
                string[] subChaves = chave.GetSubKeyNames();
                foreach (string subChave in subChaves)
                {
                    subChaveAplicativo = chave.OpenSubKey(subChave, false);
                    if (subChaveAplicativo != null)
                    {
                        // Passa a subchave para a estrutura.
                        chaveInstalador.Read(subChaveAplicativo);
                        subChaveAplicativo.Close();
                        // Path.GetFullPath throws on an invalid location, which aborts the whole
                        // scan through the catch below.
                        if (IsProductEntry(chaveInstalador))
                        {
                            // Preenche o registro.
                            FolderItem instalacaoA3 = new FolderItem
                            {
                                Descricao = chaveInstalador.Name.Trim(),
                                Versao = chaveInstalador.Version.Trim(),
                                Caminho = string.IsNullOrWhiteSpace(chaveInstalador.InstallLocation) ? string.Empty : Path.GetFullPath(chaveInstalador.InstallLocation),
                            };

                            // Adiciona o registro na lista.
                            instalacoes.Add(instalacaoA3);
                        }
                    }
                }
                chave.Close();
            }

            // Carrega o local de instalação dos softwares instalados através do Windows Installer.
            chave = SystemInfo.OpenRegistryKey(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Installer\UserData", true);
            if (chave != null)
            {
                // Para cada instalação.
                string[] chaveInstalacoes = chave.GetSubKeyNames();
                foreach (string subChave in chaveInstalacoes)
                {
                    subChaveAplicativo = chave.OpenSubKey(subChave, false);
                    // Passa a subchave para a estrutura.
                    if (subChaveAplicativo != null)
                    {
                        chaveInstalador.Read(subChaveAplicativo);
                        subChaveAplicativo.Close();
                        if (IsProductEntry(chaveInstalador))
                        {
                            // Preenche o registro.
                            FolderItem instalacaoA3 = new FolderItem
                            {
                                Descricao = chaveInstalador.Name.Trim(),
                                Versao = chaveInstalador.Version.Trim(),
                                Caminho = string.IsNullOrWhiteSpace(chaveInstalador.InstallLocation) ? string.Empty : Path.GetFullPath(chaveInstalador.InstallLocation),
                            };

                            // Adiciona o registro na lista.
                            instalacoes.Add(instalacaoA3);
                        }
                    }
                }
                chave.Close();
            }

            // Carrega o local de instalação dos softwares instalados através do Windows Installer.
            chave = SystemInfo.OpenRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData", true);
            if (chave != null)
            {
                // Para cada instalação.
                string[] chaveInstalacoes = chave.GetSubKeyNames();
                foreach (string subChave in chaveInstalacoes)
                {
                    subChaveAplicativo = chave.OpenSubKey(subChave, false);
                    // Passa a subchave para a estrutura.
                    if (subChaveAplicativo != null)
                    {
                        chaveInstalador.Read(subChaveAplicativo);
                        subChaveAplicativo.Close();
                        if (IsProductEntry(chaveInstalador))
                        {
                            // Preenche o registro.
                            FolderItem instalacaoA3 = new FolderItem
                            {
                                Descricao = chaveInstalador.Name.Trim(),
                                Versao = chaveInstalador.Version.Trim(),
                                Caminho = string.IsNullOrWhiteSpace(chaveInstalador.InstallLocation) ? string.Empty : Path.GetFullPath(chaveInstalador.InstallLocation),
                            };

                            // Adiciona o registro na lista.
                            instalacoes.Add(instalacaoA3);
                        }
                    }
                }
                chave.Close();

				// Ordena as instalações encontradas.
				EntryComparer comparacao = new EntryComparer();
                // Sorting runs only when the HKLM key opened; otherwise the list is returned in
                // the order found.
                instalacoes.Sort(comparacao);
            }
        }
        catch (Exception)
        {
            // Apenas aborta e retorna nulo.
            instalacoes = null;
        }

        // The result is null only when an exception was caught; if no key opens, the list is
        // empty.
        return instalacoes;
    }

    /// <summary>
    /// Estrutura com o nome, a versão, o fabricante e o local da instalação.
    /// </summary>
    private partial struct RegistryProbe
    {
        public string Name;              // Nome do aplicativo.
        public string Version;           // Versão do aplicativo.
        public string Publisher;         // Fabricante do aplicativo.
        public string InstallLocation;   // Local da instalação.
    }
}
