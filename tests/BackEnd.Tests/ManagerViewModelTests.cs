/*
 * Checks the manager's view models without any window. Each test builds a view model, sets its
 * properties one after another and reads the flags that enable buttons, so the order of the
 * assignments is the scenario. The converter is called directly through a delegate with invariant
 * culture. AssignGroupsWindowViewModel gets a LicenseManagerServiceClient whose Groups list is
 * filled by hand.
 */
using System;
using System.Globalization;
using System.Linq;
using LANVERIX.Mgr;
using LANVERIX.Models;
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
            // OK starts disabled because neither user name nor password is set, while Cancel is
            // available from the start.
            Assert.False(vm.CanPressOK);
            Assert.True(vm.CanPressCancel);
            vm.UserName = "admin@example.test";
            Assert.False(vm.CanPressOK);
            vm.Password = "secret";
            Assert.True(vm.CanPressOK);
            // Loading overrides the filled fields: both buttons go off while a request is running,
            // even with a user name and password set.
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
            // Assigning EditingGroup copies its Name and Description into the editable fields, and
            // that alone enables Continue.
            vm.EditingGroup = new Group { Name = "Design", Description = "Design office" };
            Assert.Equal("Design", vm.GroupName);
            Assert.Equal("Design office", vm.GroupDesc);
            Assert.True(vm.CanContinue);
        }

        [Fact]
        public void RegisterProductNeedsTwentyFiveCharacters()
        {
            var vm = new RegisterProductViewModel();
            // The full key is 25 characters counting its four hyphens. One fewer (24) or one more
            // (26) leaves Continue off, so the length must be exactly 25.
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-";
            Assert.False(vm.CanContinue);
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-E";
            Assert.True(vm.CanContinue);
            vm.ProductKey = "AAAAA-BBBBB-CCCCC-DDDDD-EE";
            Assert.False(vm.CanContinue);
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
            // Rows follow the order of manager.Groups. A row is checked only when its group's Id
            // is in the key's GroupMembership, which here holds only Lab.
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
            // Setting Account enables Continue, disables Cancel and builds the message from the
            // account's Email.
            Assert.True(vm.CanContinue);
            Assert.False(vm.CanCancel);
            Assert.Equal("Logged in as: admin@example.test", vm.LoginMessage);
        }

        [Fact]
        public void ConverterNamesKnownIdsAndNeedsItsCollection()
        {
            var product = new Product { Id = Guid.NewGuid(), Name = "Drafting" };
            var converter = new ProductIdToProductNameConverter();
            Func<object, object> convert = id => converter.Convert(id, typeof(string), null, CultureInfo.InvariantCulture);

            // Before Products is set the converter has nothing to look up, so it throws instead of
            // answering.
            Assert.Throws<InvalidOperationException>(() => convert(product.Id));
            converter.Products = new[] { product };
            Assert.Equal("Drafting", convert(product.Id));
            // An id missing from Products gives this fixed text instead of null or an exception.
            Assert.Equal("Unknown product", convert(Guid.NewGuid()));
        }
    }
}
