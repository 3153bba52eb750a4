/*
 * Checks how the AutoScale host handles the licence dongle and loads its add-ins. The first test
 * shows that with no dongle every EncryptDog check fails and AutoScaleEncrypt raises only its
 * login-failure event. The two loader tests run their work in a separate application domain
 * through ProgramDomain.Run. There, LoadControllers or LoadForms composes the add-ins with MEF,
 * builds one summary string and leaves it in the domain's "result" data, which the test compares
 * with an expected string. The last test composes the MenuRole parts from a TypeCatalog and checks
 * the settings, language tables and menu tree they return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using AutoScale;
using AutoScale.ComposeParts;
using AutoScaleEncryptDogMtd;
using ComponentParts;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// A scale-controller add-in as the host finds it in ComposeParts\ScaleController.
    /// </summary>
    [Export(typeof(ICustomCompose))]
    [ExportMetadata("name", "TestController")]
    public class TestController : ICustomCompose
    {
        /// <summary>
        /// Imports are matched by contract name, so LoadControllers can compare each composed
        /// property with the dictionary it passed to the loader.
        /// </summary>
        [Import("SystemConfig")]
        public Dictionary<string, string> SystemConfig { get; set; }

        [Import("Languages")]
        public Dictionary<string, Hashtable> Languages { get; set; }

        /// <summary>
        /// A delegate, not a value: LoadControllers invokes it with true and prints what it
        /// returns.
        /// </summary>
        [Import("CheckDog")]
        public IComposeEvent.ActionReturnParamsEventArgs CheckDog { get; set; }
    }

    public class AutoScaleTests
    {
        [Fact]
        public void WithNoDongleEveryLicenceCheckFails()
        {
            EncryptDog dog = new EncryptDog();
            Assert.False(dog.DogLogin());
            Assert.False(dog.CheckFactoryTest());
            Assert.False(dog.CheckExpiryDate());
            Assert.Equal("-1", dog.GetExpiryDate());

            // Records event names in firing order, so the final assertion also proves that neither
            // DogCheckPass nor FactoryTest fired.
            List<string> raised = new List<string>();
            AutoScaleEncrypt encrypt = new AutoScaleEncrypt(30);
            encrypt.DogLoginFailEvent += o => raised.Add("DogLoginFail");
            encrypt.DogCheckPassEvent += o => raised.Add("DogCheckPass");
            encrypt.FactoryTestEvent += o => raised.Add("FactoryTest");
            // With no dongle attached, the check raises only DogLoginFailEvent.
            encrypt.AutoScaleEncryptDogCheck(false);
            Assert.Equal(new[] { "DogLoginFail" }, raised);
        }

        [Fact]
        public void ControllerLoaderHandsTheSharedObjectsToAnAddInInItsFolder()
        {
            // The add-in folder is made under this domain's base directory, which ProgramDomain
            // gives to the new domain as well.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComposeParts", "ScaleController");
            Directory.CreateDirectory(folder);
            // The test assembly is copied under an .exe name so the loader finds TestController.
            // The CustomMachine assembly supplies the second part, named CustomMachine in the
            // expected string.
            File.Copy(typeof(TestController).Assembly.Location, Path.Combine(folder, "TestController.exe"), true);
            File.Copy(typeof(ControllerLib.Business.Component.CustomMachine).Assembly.Location, Path.Combine(folder, "ControllerLib.Business.exe"), true);
            try
            {
                // The expected string shows no control parts, then the custom parts sorted by
                // name. TestController reports that it received the very config and language
                // dictionaries, and a CheckDog that answers true for true.
                Assert.Equal("0 control parts; CustomMachine: ControllerLib.Business.Component.CustomMachine; TestController: config True, languages True, dog True", ProgramDomain.Run(LoadControllers));
            }
            finally
            {
                // Runs even when the assertion fails. By this point Run has already unloaded the
                // domain that loaded the copied assemblies.
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComposeParts"), true);
            }
        }

        /// <summary>
        /// Runs inside the program domain. Its only output is the "result" string, which Run reads
        /// back.
        /// </summary>
        static void LoadControllers()
        {
            Dictionary<string, string> config = new Dictionary<string, string> { { "Language", "en-US" } };
            Dictionary<string, Hashtable> languages = new Dictionary<string, Hashtable> { { "en-US", new Hashtable { { "A0030", "Dongle login failed" } } } };
            // The second folder is never created, and the expected result shows the loader
            // carrying on with the first. The lambda echoes its first argument, which is how
            // CheckDog(true) comes back as True.
            AddInControlParts parts = new AddInControlParts(new[] { @"ComposeParts\ScaleController", @"ComposeParts\Missing" }, config, languages,
                new Dictionary<string, Hashtable>(), new Dictionary<string, string>(), new List<MenuParamModel>(), args => args[0],
                new DictionaryEx<string, Hashtable>(), new Dictionary<string, Hashtable>());
            string result = parts.ext_ControlPartLists.Count() + " control parts";
            // Sorting by the metadata name fixes the order in the string, with CustomMachine
            // before TestController.
            foreach (Lazy<ICustomCompose, IDictionary<string, object>> part in parts.ext_CustomPartLists.OrderBy(p => (string)p.Metadata["name"]))
            {
                dynamic controller = part.Value;
                // On dictionaries, == compares references, so True means the same instance was
                // injected rather than a copy.
                result += "; " + part.Metadata["name"] + ": " + (controller is TestController ? "config " + (controller.SystemConfig == config) + ", languages " + (controller.Languages == languages) + ", dog " + controller.CheckDog(true) : controller.GetType().FullName);
            }
            // A DoCallBack delegate cannot return a value, so the string travels as domain data.
            AppDomain.CurrentDomain.SetData("result", result);
        }

        /// <summary>
        /// Menu MI0509 as AddInFormParts opens it from AutoScale's built ComposeParts\SystemSettings: its
        /// catalog of that folder's *.exe and its shared values. (AddInFormParts itself also catalogs
        /// AutoScale.exe, whose WPF types Mono cannot load.)
        /// </summary>
        [Fact]
        public void TheBuildPutsTheDataClearAddInWhereTheMenuOpensIt()
        {
            // The add-in is read from the AutoScale build output, so that project must be built to
            // its Debug net48 folder first.
            Assert.Equal("MI0509: SystemSettings.DBDataClear, config True, user True, languages True", ProgramDomain.Run(LoadForms));
        }

        static void LoadForms()
        {
            // Five levels up from the test's base directory, then down into AutoScale's output.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "AutoScale", "bin", "Debug", "net48", "ComposeParts", "SystemSettings");
            Dictionary<string, string> config = new Dictionary<string, string> { { "DBIP", "127.0.0.1" } };
            Dictionary<string, string> user = new Dictionary<string, string>();
            Dictionary<string, Hashtable> languages = new Dictionary<string, Hashtable>();
            // Only the *.exe files in this folder are cataloged. The three shared values are then
            // exported under the contract names the form imports.
            CompositionContainer container = new CompositionContainer(new DirectoryCatalog(folder, "*.exe"));
            container.ComposeExportedValue("SystemConfig", config);
            container.ComposeExportedValue("Languages", languages);
            container.ComposeExportedValue("LoginUser", user);
            // Single throws unless exactly one form export carries the name MI0509.
            dynamic form = container.GetExports<IFormManageCompose, IDictionary<string, object>>().Single(p => (string)p.Metadata["name"] == "MI0509").Value;
            // The fields are read by name through dynamic. Each comparison checks reference
            // equality with the instance exported above.
            AppDomain.CurrentDomain.SetData("result", "MI0509: " + form.GetType().FullName
                + ", config " + (form._systemConfig == config) + ", user " + (form._loginUser == user) + ", languages " + (form._languageDic == languages));
        }

        [Fact]
        public void MenuRolePartsGiveSettingsLanguagesAndMenuTree()
        {
            // An empty SystemConfig is exported for any of the three parts that imports it.
            CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(MenuRole.AppSettingConfig), typeof(MenuRole.Multilingual), typeof(MenuRole.MenuData)));
            container.ComposeExportedValue("SystemConfig", new Dictionary<string, string>());

            // The language setting comes from the part itself, because the SystemConfig exported
            // above is empty.
            Dictionary<string, string> settings = container.GetExports<IAppSettingCompose, IDictionary<string, object>>().Single(o => (string)o.Metadata["name"] == "AppSettingConfig").Value.GetAppSettings();
            Assert.Equal("en-US", settings["Language"]);

            IActionCompose multilingual = container.GetExports<IActionCompose, IDictionary<string, object>>().Single(o => (string)o.Metadata["name"] == "Multilingual").Value;
            Dictionary<string, Hashtable> languages = multilingual.GetMultilingual();
            Assert.Equal("Dongle login failed", languages["en-US"]["A0030"]);
            Assert.Equal("加密狗登录验证失败", languages["zh-CN"]["A0030"]);
            // Action with 0 returns per-form tables keyed by form name that map control names to
            // word codes, here btnClear on DBDataClear to MI0509.
            Dictionary<string, Hashtable> formLanguages = (Dictionary<string, Hashtable>)multilingual.Action(new object[] { 0 });
            Assert.Equal("MI0509", formLanguages["DBDataClear"]["btnClear"]);

            IActionCompose menuData = container.GetExports<IActionCompose, IDictionary<string, object>>().Single(o => (string)o.Metadata["name"] == "MenuData").Value;
            // Action with an empty string returns a single root menu. Among its children, MI0509
            // opens as a form from the SystemSettings add-in folder.
            List<MenuParamModel> menus = (List<MenuParamModel>)menuData.Action(new object[] { "" });
            MenuParamModel clear = menus.Single().menuParamModels.Single(o => o.MenuNo == "MI0509");
            Assert.Equal(MenuType.MenuForm, clear.Type);
            Assert.Equal(@"ComposeParts\SystemSettings", clear.MenuPath);
        }
    }
}
