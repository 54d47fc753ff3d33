using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using LicenceTool.Engine.Macro;
using LicenceTool.Engine.Model;
using WelmeLio.ApplicationCore.Boot.Local;
using Xunit;

namespace AppCore.Tests
{
    /// <summary>
    /// LicenseTool's engine on a folder tree laid out as a machine with Garridor Data Stream installed:
    /// program files, the common data folder (licences) and the user's data folder (tokens).
    /// </summary>
    public class LicenceToolStoreTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "licencetool-" + Guid.NewGuid().ToString("N"));
        private readonly string _store;
        private readonly string _tokenFolder;
        private readonly MachineRefEntity _machine;

        public LicenceToolStoreTests()
        {
            string product = Path.Combine("Garridor", "Garridor Data Stream");
            string install = Path.Combine(_root, "ProgramFiles", product);
            string licenceFolder = Path.Combine(_root, "ProgramData", product, "License");
            _tokenFolder = Path.Combine(_root, "UserData", product, "Token");
            _store = Path.Combine(_root, "Store");
            Directory.CreateDirectory(install);
            Directory.CreateDirectory(licenceFolder);
            Directory.CreateDirectory(_tokenFolder);

            // The program: an executable whose version resource carries the product's name.
            AssemblyBuilder program = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("DataStream"), AssemblyBuilderAccess.Save, install);
            program.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyProductAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "Garridor Data Stream" }));
            program.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyInformationalVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "5.1.0" }));
            program.DefineVersionInfoResource();
            program.DefineDynamicModule("DataStream.exe", "DataStream.exe");
            program.Save("DataStream.exe");

            File.WriteAllText(Path.Combine(licenceFolder, "DataStream.license"), "<License Version=\"2\"><ProductCode>DATA-CLNR</ProductCode></License>");
            File.WriteAllText(Path.Combine(licenceFolder, "broken.license"), "not a licence");
            // A token for this machine, in date, whose signature the licensing does not accept.
            File.WriteAllText(Path.Combine(_tokenFolder, "2024-01-01.token"),
                "<ExecutionToken Version=\"0\"><ID>" + Guid.NewGuid() + "</ID><ComputerID>" + MachineID.Local.ID + "</ComputerID>"
                + "<DateIssued>2024-01-01T00:00:00.0000000+00:00</DateIssued><DateExpires>2099-01-01T00:00:00.0000000+00:00</DateExpires>"
                + "<Signature>AAAA</Signature></ExecutionToken>");

            // The descriptor's family as ScanLocal hands it on; Data Compare is not on this machine.
            ProductRefEntity[] family =
            {
                new ProductRefEntity { Code = "DATA-COMP", Name = "Garridor Data Compare" },
                new ProductRefEntity { Code = "DATA-CLNR", Name = "Garridor Data Stream" },
            };
            _machine = ScanOperation.ScanLocal(family, Path.Combine(_root, "ProgramFiles"), Path.Combine(_root, "ProgramData"), Path.Combine(_root, "UserData"), "Garridor");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ScanFindsTheProgramAndItsFilesAndTheStoreCopiesThem()
        {
            ProductRefEntity found = Assert.Single(_machine.Products);
            Assert.Equal("DATA-CLNR", found.Code);
            Assert.Equal("5.1.0", found.Version);
            Assert.Equal("DataStream.license", Assert.Single(found.Licenses).Name);
            Assert.Equal("2024-01-01.token", Assert.Single(found.Tokens).Name);

            ProductRefEntity stored = Assert.Single(ScanOperation.StoreMachine(_machine, _store).Products);
            Assert.Equal("5.1.0", stored.Version);
            Assert.Equal(Path.Combine(_store, _machine.MachineID, "DATA-CLNR", "DataStream.license"), Assert.Single(stored.Licenses).Path);
            Assert.Equal(Path.Combine(_store, _machine.MachineID, "DATA-CLNR", "2024-01-01.token"), Assert.Single(stored.Tokens).Path);
        }

        [Fact]
        public void ApplyRefusesAStoredTokenThatFailsTheLicenceCheck()
        {
            ScanOperation.StoreMachine(_machine, _store);
            File.Delete(Path.Combine(_tokenFolder, "2024-01-01.token"));

            ScanOperation.ApplyStore(_store);

            Assert.True(File.Exists(Path.Combine(_store, _machine.MachineID, "DATA-CLNR", "2024-01-01.token")));
            Assert.False(File.Exists(Path.Combine(_tokenFolder, "2024-01-01.token")));
        }
    }
}
