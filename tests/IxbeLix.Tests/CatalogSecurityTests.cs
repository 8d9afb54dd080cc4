/*
 * Exercises user, group and role management through RuleCatalogConnection against the catalog
 * server that CatalogFixture provides, and the local permission bits of a role object. Most tests
 * set things up on the fixture's own connection, and some then open a second connection with
 * Connect as a newly added user to see what that user may do. Because xUnit shares one fixture
 * across the class, the catalog keeps what each test adds, so each test uses its own user, group
 * and role names.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service;
using IxbeLix.Security;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Users, groups and roles of the catalog, run against the stand-in catalog server as a caller runs them.
	/// </summary>
	public class CatalogSecurityTests : IClassFixture<CatalogFixture>
	{
		private readonly CatalogFixture _catalog;

		public CatalogSecurityTests(CatalogFixture catalog)
		{
			_catalog = catalog;
		}

		/// <summary>
		/// Logs in as the given user with built-in name-and-password authentication and a 30 second
		/// timeout, so a test can act as a user it has just created.
		/// </summary>
		private RuleCatalogConnection Connect(string username, string password)
		{
			return new RuleCatalogConnection(_catalog.Uri, TimeSpan.FromSeconds(30), username, password, RuleCatalogAuthenticationType.BuiltIn);
		}

		[Fact]
		public void UsersAreAddedUpdatedAndRemoved()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleUser user = connection.AddUser("ann", "pw");
				user.EmailAddress = "ann@example.test";
				// Deactivating the user is what the two GetUsers calls below tell apart: false
				// leaves inactive users out and true brings them back in.
				user.IsActive = false;
				connection.UpdateUser(user);

				Assert.Equal("ann", connection.GetUserByEmail("ann@example.test").Name);
				Assert.DoesNotContain(connection.GetUsers(false), u => u.Name == "ann");
				Assert.Contains(connection.GetUsers(true), u => u.Name == "ann");
				connection.RemoveUser(user);
				// Once the user is removed, the name is free again and DoesUserNameExist reports
				// false.
				Assert.False(connection.DoesUserNameExist("ann"));
			}
		}

		[Fact]
		public void ASetPasswordLogsInAndTheOldOneNoLonger()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				// The password is replaced on the connection that created the user. Each later
				// login opens its own connection, so its own credentials are the ones checked.
				connection.SetUserPassword(connection.AddUser("bob", "old"), "new");
			}
			using (RuleCatalogConnection connection = Connect("bob", "new"))
			{
				Assert.Equal("bob", connection.GetUserByName("bob").Name);
			}
			using (RuleCatalogConnection connection = Connect("bob", "old"))
			{
				// Opening the connection with the old password does not fail; the first call made
				// through it throws AuthenticationException.
				Assert.Throws<AuthenticationException>(() => connection.GetUserByName("bob"));
			}
		}

		/// <summary>
		/// A group given a role cannot be removed until it is taken out of the role.
		/// </summary>
		[Fact]
		public void GroupsAreRenamedGivenRolesAndRemoved()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleGroup group = connection.AddGroup("Authors");
				group.Name = "Editors";
				connection.UpdateGroup(group);
				// The group is fetched again under its new name. This confirms the rename and
				// gives the object used for the role calls.
				group = connection.GetGroupByName("Editors");
				connection.AddGroupToRole(group, connection.AddRole("Editing"));

				RuleGroupRole role = Assert.Single(connection.GetRolesForGroup(group));
				Assert.Equal("Editing", role.Name);
				// While the group holds a role, RemoveGroup throws RuleRepositoryException; taking
				// it out of the role first lets the removal go through.
				Assert.Throws<RuleRepositoryException>(() => connection.RemoveGroup(group));
				connection.RemoveGroupFromRole(group, role);
				connection.RemoveGroup(group);
				// Checking both names shows the rename left no group behind under the old name.
				Assert.DoesNotContain(connection.GetGroups(true), g => g.Name == "Editors" || g.Name == "Authors");
			}
		}

		/// <summary>
		/// A user whose role lacks ModifyDefs is refused it by the client's check and by ValidatePermissions,
		/// where the administrator is not; a role given to a user cannot be removed.
		/// </summary>
		[Fact]
		public void RolePermissionsDecideWhatAUserMayDo()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Name = "Guarded";
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				ruleApp = connection.CreateRuleApplication(ruleApp, "");
				RuleUser carl = connection.AddUser("carl", "pw");
				RuleUserRole viewers = connection.AddRole("Viewers");
				// The role gets only OpenDefs, so the user added to it lacks ModifyDefs.
				connection.AddPermissionsToRole(new[] { RuleUserRolePermissions.OpenDefs }, viewers);
				connection.AddUserToRole(carl, viewers);

				Assert.Equal(new[] { RuleUserRolePermissions.OpenDefs }, connection.GetPermissionsForRole(connection.GetRoleByName("Viewers")));
				Assert.Equal("Viewers", Assert.Single(connection.GetRolesForUser(carl)).Name);
				// Holding one of the two permissions asked for is not enough: OpenDefs plus
				// ModifyDefs gives false.
				Assert.False(connection.DoesUserHavePermissions(carl, new[] { RuleUserRolePermissions.OpenDefs, RuleUserRolePermissions.ModifyDefs }));
				// On the fixture's connection no permission errors come back for the new rule
				// application.
				Assert.Empty(connection.ValidatePermissions(ruleApp));
				// The role still has the user in it, so removing it throws.
				Assert.Throws<RuleRepositoryException>(() => connection.RemoveRole(viewers));
			}
			using (RuleCatalogConnection connection = Connect("carl", "pw"))
			{
				Assert.True(connection.HasPermission(RuleUserRolePermissions.OpenDefs));
				Assert.False(connection.HasPermission(RuleUserRolePermissions.ModifyDefs, ruleApp));
				// As the restricted user, ValidatePermissions reports an error on the rule
				// application's own guid naming the missing ModifyDefs.
				Assert.Contains(connection.ValidatePermissions(ruleApp), e => e.SourceDefGuid == ruleApp.Guid && e.Message.Contains("ModifyDefs"));
			}
		}

		/// <summary>
		/// Clearing several permissions from a role that holds only some of them takes those away and grants
		/// none of the others.
		/// </summary>
		[Fact]
		public void ClearingPermissionsFromARoleGrantsNoneItLacked()
		{
			const RuleUserRolePermissions held = RuleUserRolePermissions.OpenDefs | RuleUserRolePermissions.ModifyDefs;
			const RuleUserRolePermissions cleared = RuleUserRolePermissions.ModifyDefs | RuleUserRolePermissions.RemoveDefs;
			var userRole = new RuleUserRole("Viewers") { Permissions = held };
			var groupRole = new RuleGroupRole("Editing") { Permissions = held };

			// Worked through: held is OpenDefs|ModifyDefs and cleared is ModifyDefs|RemoveDefs, so
			// clearing must leave just OpenDefs. Flipping the bits instead would give
			// OpenDefs|RemoveDefs, which the asserts rule out for both role types.
			userRole.SetPermission(cleared, false);
			groupRole.SetPermission(cleared, false);

			Assert.Equal(RuleUserRolePermissions.OpenDefs, userRole.Permissions);
			Assert.Equal(RuleUserRolePermissions.OpenDefs, groupRole.Permissions);
		}
	}
}
