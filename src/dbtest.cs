using UnityEngine;
using SimpleSQL;
using System.Data;
using System.Linq;
using System;

/// <summary>
/// Self-tests for dbUser's favourite-code migration. Each test clears fav_codes and tbl_settings
/// first, so it must never run against a database holding user data.
/// </summary>
public class dbtest : MonoBehaviour
{
	public SimpleSQLManager dbManager;

	// Helper function to create dbUser instance for testing
	private dbUser CreateDbUser()
	{
		GameObject userGO = new GameObject("dbuser_test_go");
		dbUser dbUserComponent = userGO.AddComponent<dbUser>();
		dbUserComponent.dbManager = dbManager;
		dbUserComponent.objFavourites = userGO.AddComponent<favourites>();
		return dbUserComponent;
	}

	// Helper function to clean up database
	private void CleanupDatabase()
	{
		try
		{
			if (dbManager != null)
			{
				// Clear all test data
				dbManager.Execute("DELETE FROM fav_codes");
				dbManager.Execute("DELETE FROM tbl_settings");
			}
		}
		catch (Exception e)
		{
			Debug.LogError($"Cleanup error: {e}");
		}
	}

	// Setup database tables for testing
	private void SetupTestDatabase()
	{
		// CREATE TABLE IF NOT EXISTS leaves existing tables as they are, so the tests rely on
		// their real columns including the ones named here.
		if (dbManager == null)
			return;

		// Ensure tables exist
		dbManager.Execute(@"CREATE TABLE IF NOT EXISTS fav_codes (
                            id   INTEGER PRIMARY KEY AUTOINCREMENT,
                            name TEXT    NOT NULL,
                            code TEXT    NOT NULL
                        )");

		dbManager.Execute(@"CREATE TABLE IF NOT EXISTS tbl_settings (
                            favourites TEXT,
                            favcode_selected INTEGER DEFAULT 0,
                            bg INTEGER DEFAULT 0,
                            music INTEGER DEFAULT 1
                        )");
	}

	// Test 1: AddDefaultFavouriteCodes
	public bool TestAddDefaultFavouriteCodes()
	{
		try
		{
			if (dbManager == null)
			{
				Debug.LogError("dbManager is null - cannot run database test");
				return false;
			}

			SetupTestDatabase();
			CleanupDatabase();

			string[] expectedCodes = {
					"[[_FAVOURITE_LIST_DEFAULT_1]]",
					"[[_FAVOURITE_LIST_DEFAULT_2]]",
					"[[_FAVOURITE_LIST_DEFAULT_4]]",
					"[[_FAVOURITE_LIST_DEFAULT_3]]",
					"[[_FAVOURITE_LIST_DEFAULT_5]]",
					"[[_FAVOURITE_LIST_DEFAULT_6]]"
			};

			// Create instance and test
			dbUser dbUserComponent = CreateDbUser();
			// The method is private on dbUser, so it is reached through reflection; renaming it
			// breaks this lookup at run time with a null method, caught below as a failure.
			typeof(dbUser).GetMethod("AddDefaultFavouriteCodes",
							 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							 .Invoke(dbUserComponent, null);

			// Verify results
			var result = dbManager.QueryGeneric("SELECT name FROM fav_codes ORDER BY name");

			// Six defaults are expected; order is not checked, only presence by name.
			if (result.rows.Count != expectedCodes.Length)
			{
				Debug.LogError($"Expected {expectedCodes.Length} codes, got {result.rows.Count}");
				return false;
			}

			var actualNames = result.rows.Select(row => row["name"].ToString()).ToArray();
			foreach (var expected in expectedCodes)
			{
				if (!actualNames.Contains(expected))
				{
					Debug.LogError($"Missing default code: {expected}");
					return false;
				}
			}

			Debug.Log("✓ TestAddDefaultFavouriteCodes passed");
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError($"TestAddDefaultFavouriteCodes failed: {e}");
			return false;
		}
	}

	// Test 2: MigrateOldFavouritesToFavCodes with empty favourites
	public bool TestMigrateWithEmptyFavourites()
	{
		try
		{
			if (dbManager == null)
			{
				Debug.LogError("dbManager is null - cannot run database test");
				return false;
			}

			SetupTestDatabase();
			CleanupDatabase();

			// Insert empty favourites
			dbManager.Execute("INSERT INTO tbl_settings (favourites) VALUES ('')");

			// Run migration
			dbUser dbUserComponent = CreateDbUser();
			typeof(dbUser).GetMethod("MigrateOldFavouritesToFavCodes",
							 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							 .Invoke(dbUserComponent, null);

			// Verify defaults + empty migrated list added
			var codeCount = dbManager.QueryGeneric("SELECT COUNT(*) as count FROM fav_codes");
			int count = Convert.ToInt32(codeCount.rows[0]["count"]);

			// An empty favourites string still becomes an empty migrated list beside the six defaults.
			if (count != 7)
			{
				Debug.LogError($"Expected 7 codes (6 defaults + 1 empty migrated), got {count}");
				return false;
			}

			Debug.Log("✓ TestMigrateWithEmptyFavourites passed");
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError($"TestMigrateWithEmptyFavourites failed: {e}");
			return false;
		}
	}

	// Test 3: MigrateOldFavouritesToFavCodes with valid favourites
	public bool TestMigrateWithValidFavourites()
	{
		try
		{
			if (dbManager == null)
			{
				Debug.LogError("dbManager is null - cannot run database test");
				return false;
			}

			SetupTestDatabase();
			CleanupDatabase();

			// Insert valid favourites
			dbManager.Execute("INSERT INTO tbl_settings (favourites) VALUES ('101:104:111')");

			// Run migration
			dbUser dbUserComponent = CreateDbUser();
			typeof(dbUser).GetMethod("MigrateOldFavouritesToFavCodes",
							 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							 .Invoke(dbUserComponent, null);

			// Verify defaults + migrated code added
			var codeCount = dbManager.QueryGeneric("SELECT COUNT(*) as count FROM fav_codes");
			int count = Convert.ToInt32(codeCount.rows[0]["count"]);

			// Three favourites in one string become a single migrated code, not one code per
			// video.
			if (count != 7) // 6 defaults + 1 migrated
			{
				Debug.LogError($"Expected 7 codes (6 defaults + 1 migrated), got {count}");
				return false;
			}

			// Verify migrated code exists
			var migratedCode = dbManager.QueryGeneric("SELECT name FROM fav_codes WHERE name = '[[_FAVOURITE_LIST_DEFAULT_0]]'");
			if (migratedCode.rows.Count != 1)
			{
				Debug.LogError($"Should create '[[_FAVOURITE_LIST_DEFAULT_0]]' entry");
				return false;
			}

			// Verify only one can be selected
			var selectedCount = dbManager.QueryGeneric("SELECT favcode_selected FROM tbl_settings");
			int selected = Convert.ToInt32(selectedCount.rows[0]["favcode_selected"]);

			// Any positive id passes, so only that some code was selected is checked, not which
			// one.
			if (selected <= 0) // Should be set to the first code
			{
				Debug.LogError($"Should set a favourite as selected");
				return false;
			}

			Debug.Log("✓ TestMigrateWithValidFavourites passed");
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError($"TestMigrateWithValidFavourites failed: {e}");
			return false;
		}
	}

	// Test 4: MigrateOldFavouritesToFavCodes with existing fav_codes
	public bool TestMigrateWithExistingFavCodes()
	{
		try
		{
			if (dbManager == null)
			{
				Debug.LogError("dbManager is null - cannot run database test");
				return false;
			}

			SetupTestDatabase();
			CleanupDatabase();

			// Add existing fav_code first
			dbManager.Execute("INSERT INTO fav_codes (name, code) VALUES ('Test', 'testcode')");

			// Insert valid favourites
			dbManager.Execute("INSERT INTO tbl_settings (favourites) VALUES ('101:104:111')");

			// Run migration
			dbUser dbUserComponent = CreateDbUser();
			typeof(dbUser).GetMethod("MigrateOldFavouritesToFavCodes",
							 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							 .Invoke(dbUserComponent, null);

			// Verify only existing entries remain (no duplicates)
			var codeCount = dbManager.QueryGeneric("SELECT COUNT(*) as count FROM fav_codes");
			int count = Convert.ToInt32(codeCount.rows[0]["count"]);

			// When fav_codes already has a row, migration must add neither defaults nor the
			// migrated code.
			if (count != 1)
			{
				Debug.LogError($"Expected 1 existing code, got {count}");
				return false;
			}

			Debug.Log("✓ TestMigrateWithExistingFavCodes passed");
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError($"TestMigrateWithExistingFavCodes failed: {e}");
			return false;
		}
	}

	// Test 5: AddFavoriteCode with unique naming
	public bool TestAddFavoriteCodeUniqueNames()
	{
		try
		{
			if (dbManager == null)
			{
				Debug.LogError("dbManager is null - cannot run database test");
				return false;
			}

			SetupTestDatabase();
			CleanupDatabase();

			dbUser dbUserComponent = CreateDbUser();

			// First call should use exact name
			var result1 = dbUserComponent.AddFavoriteCode("Test", "code1");
			if (result1.name != "Test")
			{
				Debug.LogError("First code should use exact name");
				return false;
			}

			// Second call should get suffix
			var result2 = dbUserComponent.AddFavoriteCode("Test", "code2");
			// Duplicate names get " (n)" suffixes counting from 1.
			if (result2.name != "Test (1)")
			{
				Debug.LogError("Second code should get suffix");
				return false;
			}

			// Third call should get next suffix
			var result3 = dbUserComponent.AddFavoriteCode("Test", "code3");
			if (result3.name != "Test (2)")
			{
				Debug.LogError("Third code should get next suffix");
				return false;
			}

			// Verify all three were added
			var codeCount = dbManager.QueryGeneric("SELECT COUNT(*) as count FROM fav_codes");
			int count = Convert.ToInt32(codeCount.rows[0]["count"]);

			if (count != 3)
			{
				Debug.LogError($"Expected 3 codes, got {count}");
				return false;
			}

			Debug.Log("✓ TestAddFavoriteCodeUniqueNames passed");
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError($"TestAddFavoriteCodeUniqueNames failed: {e}");
			return false;
		}
	}

	// Run all database tests
	public void RunAllDatabaseTests()
	{
		bool allTestsPassed = true;

		Debug.Log("Starting database migration tests...");

		// &= still runs every test after a failure, so all failures get logged in one pass.
		allTestsPassed &= TestAddDefaultFavouriteCodes();
		allTestsPassed &= TestMigrateWithEmptyFavourites();
		allTestsPassed &= TestMigrateWithValidFavourites();
		allTestsPassed &= TestMigrateWithExistingFavCodes();
		allTestsPassed &= TestAddFavoriteCodeUniqueNames();

		if (allTestsPassed)
		{
			Debug.Log("✓ All database migration tests passed!");
		}
		else
		{
			Debug.LogError("✗ Some database migration tests failed!");
		}
	}
	// Start is called once before the first execution of Update after the MonoBehaviour is created
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}


}
