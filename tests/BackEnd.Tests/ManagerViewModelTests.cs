using System;
using System.Globalization;
using System.Linq;
using LANVERIX.Mgr;
using LANVERIX.Models;
using LANVERIX.Server.Config;
using LANVERIX.ServiceBridge;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The manager GUI's view models and converters, loaded from the built LANVERIXMgr.exe (its
    /// windows need WPF, which Mono lacks).
    /// </summary>
    public class ManagerViewModelTests
    {
        [Fact]
        public void ChangeAccountEnablesOKWithUserAndPasswordAndNothingWhileLoading()
        {
            var vm = new ChangeAccountViewModel();
            Assert.False(vm.CanPressOK);
            Assert.True(vm.CanPressCancel);
            vm.UserName = "admin@example.test";
            Assert.False(vm.CanPressOK);
            vm.Password = "secret";
            Assert.True(vm.CanPressOK);
            vm.IsLoading = true;
            Assert.False(vm.CanPressOK);
            Assert.False(vm.CanPressCancel);
        }

        [Fact]
        public void GroupWindowNeedsANameAndCopiesTheEditedGroup()
        {
            var vm = new GroupWindowViewModel();
            Assert.False(vm.CanContinue);
            vm.GroupName = "Lab";
            Assert.True(vm.CanContinue);
            vm.GroupName = "";
            Assert.False(vm.CanContinue);
            vm.EditingGroup = new Group { Name = "Design", Description = "Design office" };
            Assert.Equal("Design", vm.GroupName);
            Assert.Equal("Design office", vm.GroupDesc);
            Assert.True(vm.CanContinue);
        }

        [Fact]
        public void RegisterProductNeedsTwentyFiveCharacters()
        {
            var vm = new RegisterProductViewModel();
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-";
            Assert.False(vm.CanContinue);
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-E";
            Assert.True(vm.CanContinue);
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-EE";
            Assert.False(vm.CanContinue);
        }

        [Fact]
        public void SettingsCopyTheConfig()
        {
            var vm = new SettingsWindowViewModel(new ServerConfig { ListeningPort = 50300, AutoStartServer = false });
            Assert.Equal(50300, vm.ListeningPort);
            Assert.False(vm.AutoStartServer);
        }

        [Fact]
        public void AssignGroupsChecksTheKeysGroups()
        {
            var manager = new LicenseManagerServiceClient();
            var design = new Group { Id = Guid.NewGuid(), Name = "Design" };
            var lab = new Group { Id = Guid.NewGuid(), Name = "Lab" };
            manager.Groups.Add(design);
            manager.Groups.Add(lab);
            var key = new ProductKey();
            key.GroupMembership.Add(lab.Id);

            var vm = new AssignGroupsWindowViewModel(manager, key);
            Assert.Equal(new[] { "Design", "Lab" }, vm.Groups.Select(g => g.Group.Name));
            Assert.Equal(new[] { false, true }, vm.Groups.Select(g => g.IsChecked));
        }

        [Fact]
        public void FirstRunSetupContinuesOnlyOnceSignedIn()
        {
            var vm = new FirstRunSetupWindowViewModel();
            Assert.False(vm.CanContinue);
            Assert.True(vm.CanCancel);
            Assert.Equal("", vm.LoginMessage);
            vm.Account = new Account { AccountId = 7, Email = "admin@example.test" };
            Assert.True(vm.CanContinue);
            Assert.False(vm.CanCancel);
            Assert.Equal("Logged in as: admin@example.test", vm.LoginMessage);
        }

        [Fact]
        public void ConvertersNameKnownIdsAndNeedTheirCollection()
        {
            var product = new Product { Id = Guid.NewGuid(), Name = "Drafting" };
            var group = new Group { Id = Guid.NewGuid(), Name = "Design" };
            var key = new ProductKey { Id = Guid.NewGuid(), KeyString = "AAAAA-BBBBB-CCCCC-DDDDD-E" };
            var products = new ProductIdToProductNameConverter();
            var groups = new GroupIdToGroupNameConverter();
            var keys = new ProductKeyIdToProductKeyStringConverter();
            Func<Func<object, Type, object, CultureInfo, object>, object, object> convert = (c, id) => c(id, typeof(string), null, CultureInfo.InvariantCulture);

            Assert.Throws<InvalidOperationException>(() => convert(products.Convert, product.Id));
            Assert.Throws<InvalidOperationException>(() => convert(groups.Convert, group.Id));
            Assert.Throws<InvalidOperationException>(() => convert(keys.Convert, key.Id));

            products.Products = new[] { product };
            groups.Groups = new[] { group };
            keys.ProductKeys = new[] { key };
            Assert.Equal("Drafting", convert(products.Convert, product.Id));
            Assert.Equal("Design", convert(groups.Convert, group.Id));
            Assert.Equal("AAAAA-BBBBB-CCCCC-DDDDD-E", convert(keys.Convert, key.Id));
            Assert.Equal("Unknown product", convert(products.Convert, Guid.NewGuid()));
            Assert.Equal("Unknown group", convert(groups.Convert, Guid.NewGuid()));
            Assert.Equal("Unknown product key", convert(keys.Convert, Guid.NewGuid()));
        }
    }
}
