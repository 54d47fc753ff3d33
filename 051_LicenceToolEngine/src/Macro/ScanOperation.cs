using LicenceTool.Engine.Model;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Internal.Descriptor.Collection;
using WelmeLio.Internal.Descriptor.Information;
using WelmeLio.Internal.Descriptor.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace LicenceTool.Engine.Macro;

/// <summary>
/// Finds the licences and execution tokens of the installed products, and keeps copies of them in a
/// store folder laid out as Store\MachineID\ProductCode. Licences and tokens are only read and copied:
/// nothing here signs or creates either.
/// </summary>
public static class ScanOperation
{
    private const string MACHINE_FILE = "Machine.xml";
    private const string PRODUCT_FILE = "Product.xml";

    /// <summary>
    /// The products are the family known to the descriptor; their folders follow the application
    /// environment: install under program files, licences in the common data folder, tokens in the
    /// user's data folder, each under the company folder and the product name.
    /// </summary>
    public static MachineRefEntity ScanLocal(string programFiles, string programData, string userData, string companyPathName)
    {
        ProductInfoCollection products = new ProductInfoCollection();
        products.AddFromContainingAssembly(typeof(ProductInfoLicenseTool));

        return ScanLocal(products.Select(info => new ProductRefEntity { Code = info.Code, Name = info.Name }),
            programFiles, programData, userData, companyPathName);
    }

    /// <summary>
    /// The products given by code and name, looked for in the folders of this machine; this part
    /// runs without the descriptor, whose product types carry WPF icons.
    /// </summary>
    public static MachineRefEntity ScanLocal(IEnumerable<ProductRefEntity> products, string programFiles, string programData, string userData, string companyPathName)
    {
        MachineRefEntity machine = new MachineRefEntity { MachineID = MachineID.Local.ID, Name = Environment.MachineName };

        foreach (ProductRefEntity product in products)
        {
            string productFolder = CleanNameForPath(product.Name);
            product.InstallPath = Path.Combine(programFiles, companyPathName, productFolder);
            product.LicensePath = Path.Combine(programData, companyPathName, productFolder, "License");
            product.TokenPath = Path.Combine(userData, companyPathName, productFolder, "Token");
            product.Version = FindVersion(product.InstallPath, product.Name);
            ReadFiles(product, product.LicensePath, product.TokenPath);

            // A product with no install, licence or token on this machine is not shown.
            if (product.Version != null || product.Licenses.Count > 0 || product.Tokens.Count > 0)
                machine.Products.Add(product);
        }
        return machine;
    }

    /// <summary>
    /// One licence check per product holding licences; products without any need no check.
    /// </summary>
    public static IEnumerable<LicenseCheckRequest> MakeLicenseCheckCommands(MachineRefEntity machineRef)
    {
        foreach (ProductRefEntity product in machineRef.Products)
        {
            if (product.Licenses.Count == 0)
                continue;

            yield return new LicenseCheckRequest
            {
                MachineID = machineRef.MachineID,
                ProductCode = product.Code,
                LicenseIDs = product.Licenses.Select(l => l.LicenseID.ToString()).ToArray(),
                CurrentVersion = product.Version,
            };
        }
    }

    /// <summary>
    /// Saves a token returned by the online check into the store, under the machine it was issued
    /// for, named by issue date as the products name their tokens.
    /// </summary>
    public static void StoreToken(string storePath, string productCode, string executionToken)
    {
        ExecutionToken token = ExecutionToken.FromCertificate(executionToken, true);
        if (token == null)
            throw new InvalidDataException($"No execution token was returned for '{productCode}'.");

        string productPath = Path.Combine(storePath, token.ComputerID, productCode);
        Directory.CreateDirectory(productPath);
        token.SaveAs(Path.Combine(productPath, token.DateIssued.ToString("yyyy-MM-dd") + ".token"));
    }

    /// <summary>
    /// Copies the licences and tokens of the machine into the store, with a description of the
    /// machine and each product, and returns the machine as stored.
    /// </summary>
    public static MachineRefEntity StoreMachine(MachineRefEntity machine, string storePath)
    {
        string machinePath = Path.Combine(storePath, machine.MachineID);
        Directory.CreateDirectory(machinePath);
        new XElement("Machine", new XElement("ID", machine.MachineID), new XElement("Name", machine.Name))
            .Save(Path.Combine(machinePath, MACHINE_FILE));

        foreach (ProductRefEntity product in machine.Products)
        {
            string productPath = Path.Combine(machinePath, product.Code);
            Directory.CreateDirectory(productPath);
            new XElement("Product",
                new XElement("Code", product.Code),
                new XElement("Name", product.Name),
                new XElement("Version", product.Version ?? string.Empty),
                new XElement("InstallPath", product.InstallPath),
                new XElement("LicensePath", product.LicensePath),
                new XElement("TokenPath", product.TokenPath))
                .Save(Path.Combine(productPath, PRODUCT_FILE));

            foreach (LicenseRefEntity license in product.Licenses)
                File.Copy(license.Path, Path.Combine(productPath, Path.GetFileName(license.Path)), true);
            foreach (TokenRefEntity token in product.Tokens)
                File.Copy(token.Path, Path.Combine(productPath, Path.GetFileName(token.Path)), true);
        }

        return LoadMachine(machinePath);
    }

    /// <summary>
    /// Every machine folder of the store that holds a machine description.
    /// </summary>
    public static IList<MachineRefEntity> LoadStore(string storePath)
    {
        List<MachineRefEntity> machines = new List<MachineRefEntity>();
        if (!Directory.Exists(storePath))
            return machines;

        foreach (string machinePath in Directory.GetDirectories(storePath))
        {
            if (File.Exists(Path.Combine(machinePath, MACHINE_FILE)))
                machines.Add(LoadMachine(machinePath));
        }
        return machines;
    }

    /// <summary>
    /// Copies the stored tokens of this machine into each product's token folder. Only tokens that
    /// the licensing itself accepts (signed, in date, for this machine) are copied, and an existing
    /// file is never replaced.
    /// </summary>
    public static void ApplyStore(string storePath)
    {
        string machinePath = Path.Combine(storePath, MachineID.Local.ID);
        if (!Directory.Exists(machinePath))
            return;

        foreach (string productPath in Directory.GetDirectories(machinePath))
        {
            string productFile = Path.Combine(productPath, PRODUCT_FILE);
            if (!File.Exists(productFile))
                continue;

            string tokenPath = (string)XElement.Load(productFile).Element("TokenPath");
            if (string.IsNullOrEmpty(tokenPath))
                continue;

            foreach (string tokenFile in Directory.GetFiles(productPath, "*.token"))
            {
                string target = Path.Combine(tokenPath, Path.GetFileName(tokenFile));
                if (File.Exists(target) || !ExecutionToken.FromFile(tokenFile).IsValid())
                    continue;

                Directory.CreateDirectory(tokenPath);
                File.Copy(tokenFile, target, false);
            }
        }
    }

    private static MachineRefEntity LoadMachine(string machinePath)
    {
        XElement machineXml = XElement.Load(Path.Combine(machinePath, MACHINE_FILE));
        MachineRefEntity machine = new MachineRefEntity
        {
            MachineID = (string)machineXml.Element("ID"),
            Name = (string)machineXml.Element("Name"),
        };

        foreach (string productPath in Directory.GetDirectories(machinePath))
        {
            string productFile = Path.Combine(productPath, PRODUCT_FILE);
            if (!File.Exists(productFile))
                continue;

            XElement productXml = XElement.Load(productFile);
            ProductRefEntity product = new ProductRefEntity
            {
                Code = (string)productXml.Element("Code"),
                Name = (string)productXml.Element("Name"),
                Version = (string)productXml.Element("Version"),
                InstallPath = (string)productXml.Element("InstallPath"),
                LicensePath = productPath,
                TokenPath = productPath,
            };
            ReadFiles(product, productPath, productPath);
            machine.Products.Add(product);
        }
        return machine;
    }

    /// <summary>
    /// Files that cannot be read as a licence or token are not listed.
    /// </summary>
    private static void ReadFiles(ProductRefEntity product, string licensePath, string tokenPath)
    {
        if (Directory.Exists(licensePath))
        {
            foreach (string file in Directory.GetFiles(licensePath, "*.license"))
            {
                try
                {
                    License license = License.FromFile(file);
                    product.Licenses.Add(new LicenseRefEntity { LicenseID = license.ID, Name = Path.GetFileName(file), Path = file });
                }
                catch (Exception) { }
            }
        }

        if (Directory.Exists(tokenPath))
        {
            foreach (string file in Directory.GetFiles(tokenPath, "*.token"))
            {
                try
                {
                    ExecutionToken token = ExecutionToken.FromFile(file);
                    product.Tokens.Add(new TokenRefEntity { TokenID = token.ID, Name = Path.GetFileName(file), Path = file });
                }
                catch (Exception) { }
            }
        }
    }

    /// <summary>
    /// The product version of the install's executable carrying the product name; null when there
    /// is no install.
    /// </summary>
    private static string FindVersion(string installPath, string productName)
    {
        if (!Directory.Exists(installPath))
            return null;

        foreach (string exeFile in Directory.GetFiles(installPath, "*.exe"))
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(exeFile);
            if (string.Equals(versionInfo.ProductName, productName, StringComparison.OrdinalIgnoreCase))
                return versionInfo.ProductVersion;
        }
        return null;
    }

    /// <summary>
    /// Same cleaning as the application environment uses for its folder names.
    /// </summary>
    private static string CleanNameForPath(string name) => Regex.Replace(name, "[^A-za-z0-9 ]", string.Empty);
}
