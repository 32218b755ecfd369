/*
 * Keeps two static pools of first names, one for gender 1 and one for every other gender value,
 * built lazily from fixed lists on first use. GetUniqueName picks a random name from the matching
 * pool without removing it. Callers keep names unique by calling LockUniqueName to take a name out
 * and ReleaseUniqueName to put it back. When a pool is empty, names of the form "Foe N" are
 * returned instead, numbered by one counter shared by both genders. Reset rebuilds both pools,
 * removes the first names of every character in a CharPool and restarts the counter.
 */
using UnityEngine;

public class NameDB {
	/// <summary>
	/// Stays null until first use; each public method checks it and builds the list before touching
	/// it.
	/// </summary>
	private static FlexList dbNamesMale = null;
	/// <summary>
	/// Left at its default null and built lazily like the male pool.
	/// </summary>
	private static FlexList dbNamesFemale;
	/// <summary>
	/// Numbers the fallback names across both genders; only Reset sets it back to 0, so numbering
	/// otherwise keeps rising.
	/// </summary>
	private static int counter=0;
	
	/// <summary>
	/// Replaces the male pool with a new list, which discards every earlier lock and release. The
	/// names are then added block by block in alphabetical order of their initial letter. The blank
	/// entries pass through MaleName, which drops null or empty strings, so they never reach the
	/// pool.
	/// </summary>
	private static void CreateNameDatabaseMale() {
		dbNamesMale = new FlexList();
		MaleName("Axeheart");
		MaleName("Andell");
		MaleName("Achar");
		MaleName("Arius");
		MaleName("Angerme");

		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Bright");
		MaleName("Bridger");
		MaleName("Bowdy");
		MaleName("Boneslit");
		MaleName("Butterfork");
		MaleName("Beef");
		
		MaleName("");
		MaleName("");
		
		MaleName("Coriel");
		MaleName("Curic");
		MaleName("Colgan");
		MaleName("Covax");
		MaleName("Ceder");
		MaleName("Chronico");
		MaleName("Cuthord");
		MaleName("Crowig");
			
		MaleName("Dalernius");
		MaleName("Drumfist");
		MaleName("Doomfinger");
		MaleName("Denrilo");
		MaleName("Danvor");
		MaleName("Drag");
			
		MaleName("");
		
		MaleName("Elrock");
		MaleName("Emavind");
		MaleName("Ethon");
	
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Forwood");
		MaleName("Faintfast");
			
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Gaald");
		MaleName("Gauren");
		MaleName("Goreman");
		MaleName("Grimhack");
		MaleName("Goldmichl");
		MaleName("Gwinus");
		MaleName("Garbeis");
		MaleName("Greed");
	
		
		MaleName("Hallemond");
		MaleName("Hammerson");
		MaleName("Headache");
		MaleName("Humblefist");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Isitrue");
		MaleName("Isernach");
		MaleName("Idlebert");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Justin");
		MaleName("Jabber");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Kold");
		MaleName("Knockelback");
		MaleName("Krummrose");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Lardo");
		MaleName("Leodor");

		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Maxard");
		MaleName("Mordan");			
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Nadic");
		MaleName("Nevin");
		MaleName("Narzens");
		MaleName("Nyses");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Ovell");

		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Painrib");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("");

		MaleName("Quaine");

		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Richmarc");
		MaleName("Rocco");
		MaleName("Ranough");
		MaleName("Ribin");
		MaleName("Rimdisel");
		MaleName("Riley");
		MaleName("Ricus");
			
		MaleName("");
	
		MaleName("Sigberg");
		MaleName("Snakeye");
		MaleName("Scorman");
		MaleName("Spitneck");
		MaleName("Steinfall");
		MaleName("Skybone");
		MaleName("Samius");
		MaleName("Stanberry");

		MaleName("Thaegrim");
		MaleName("Thrick");
		MaleName("Thain");
		MaleName("Thoren");
		MaleName("Timon");
		
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Ulfar");
		MaleName("Unfried");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");


		MaleName("Varlez");
		MaleName("Vascott");

		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Werian");
		MaleName("Willu");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		
		MaleName("Xarett");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Ygidorn");
		MaleName("Yagor");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");

		MaleName("Zoryn");
		
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
		MaleName("");
	}
	
	/// <summary>
	/// Same scheme as the male builder: a fresh list replaces the female pool, and FemaleName drops
	/// the blank entries so only non-empty names are kept.
	/// </summary>
	private static void CreateNameDatabaseFemale() {
		dbNamesFemale = new FlexList();
		FemaleName("Annrah");
		FemaleName("Amrynn");
		FemaleName("Amber");
		FemaleName("Anger");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Beastelle");
		FemaleName("Bellaria");
		FemaleName("Buttersong");
		FemaleName("Briga");
		FemaleName("Bambi");	
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
	
		FemaleName("Ceowine");
		FemaleName("Celenna");
		FemaleName("Ceridie");
		FemaleName("Cassy");
		FemaleName("Caina");
		FemaleName("Celise");
		FemaleName("Coldice");
		FemaleName("Cruella");
		FemaleName("Cherrylyn");

		FemaleName("");
		FemaleName("");
		
		FemaleName("Donna");
		FemaleName("Derida");
		FemaleName("Donwe");
		FemaleName("Demora");
		FemaleName("Denaphe");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Eryne");
		FemaleName("Ethiance");
		FemaleName("Eirda");
		FemaleName("Endalia");
		FemaleName("Erianne");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Freela");
		FemaleName("Filenia");
		FemaleName("Fafne");
		FemaleName("Fairlily");
		FemaleName("Fray");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Ginneborn");
		FemaleName("Gianne");
		FemaleName("Gloryann");
		FemaleName("Grenoel");
		FemaleName("Garina");
		FemaleName("Gowandy");
		FemaleName("Guerna");
		FemaleName("Gwina");
		FemaleName("Genevieve");
		FemaleName("Goldash");
		FemaleName("Grimnya");
		FemaleName("Goose");
		
		FemaleName("Hollace");
		FemaleName("Hassle");
		FemaleName("Highfive");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Isalynn");
		FemaleName("Ingid");
		FemaleName("Ineia");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Jennyfe");
		FemaleName("Joyle");
		FemaleName("Jealousy");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Kirwyn");
		FemaleName("Krimeld");
		FemaleName("Kyrande");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
	
		FemaleName("Lana");
		FemaleName("Lessly");
		FemaleName("Llyiss");
		FemaleName("Lewinn");
		FemaleName("Luiza");
			
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
			
		FemaleName("Maida");
		FemaleName("Melmidh");
		FemaleName("Mithiel");
		FemaleName("Moranna");
		FemaleName("Miriel");
		FemaleName("Myza");
		FemaleName("Marcina");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Nija");
		FemaleName("Nelicia");
		FemaleName("Naolia");
		FemaleName("Nyage");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Oleve");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Pixie");
		FemaleName("Promise");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		
		FemaleName("Quina");
		FemaleName("Quovadis");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Ryvia");
		FemaleName("Roysung");
		FemaleName("Rochel");
		FemaleName("Rhine");
		FemaleName("Rosegrass");
		FemaleName("Redlynn");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Summer");
		FemaleName("Shurl");
		FemaleName("Searose");
		FemaleName("Sibessa");
		FemaleName("Selia");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Tayla");

		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");

		FemaleName("Venven");
		FemaleName("Veryss");
		FemaleName("Valencia");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
	
		FemaleName("Widdie");
		FemaleName("Wimme");
		FemaleName("Wealda");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
	
		FemaleName("Xanda");
		FemaleName("Ysis");
		FemaleName("Ysdra");
		
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("Zywinn");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
		FemaleName("");
	}
	
	/// <summary>
	/// Works only while the pool exists, which holds because only CreateNameDatabaseMale calls it,
	/// after assigning the list.
	/// </summary>
	private static void MaleName(string name) {
		if(!string.IsNullOrEmpty(name)) dbNamesMale.Add(name);
	}
	/// <summary>
	/// Same filter for the female pool, called only from its builder.
	/// </summary>
	private static void FemaleName(string name) {
		if(!string.IsNullOrEmpty(name)) dbNamesFemale.Add(name);
	}
	
	/// <summary>
	/// Gender 1 selects the female pool, and any other value, including 0 or negatives, selects the
	/// male pool. The picked name stays in the pool, so two calls without LockUniqueName between
	/// them can return the same name.
	/// </summary>
	public static string GetUniqueName(int gender) {
		if(dbNamesMale == null) CreateNameDatabaseMale();
		if(dbNamesFemale == null) CreateNameDatabaseFemale();	
		FlexList db = null;
		if(gender == 1) {
			db = dbNamesFemale;
		} else {
			db = dbNamesMale;
		}
		// For example, once every name has been locked, the counter goes from 0 to 1 and the
		// result is "Foe 1", then "Foe 2" on the next empty call.
		if(db.Count == 0) {
			counter++;
			return "Foe " + counter;
		}
		// The bound is Count - 1 because the result is used as an index; with 3 names the call is
		// getInt(0, 2).
		int nameIdx = Randomizer.getInt(0,db.Count-1);
		string name = (string)db[nameIdx];
		return name;
	}
	
	/// <summary>
	/// Adds the name back without a duplicate check, so releasing a name that is already present
	/// gives it a second slot for GetUniqueName to pick. Unlike MaleName and FemaleName, it does
	/// not filter out empty names.
	/// </summary>
	public static void ReleaseUniqueName(int gender, string name) {
		if(dbNamesMale == null) CreateNameDatabaseMale();
		if(dbNamesFemale == null) CreateNameDatabaseFemale();
		switch(gender) {
		case 1:
			dbNamesFemale.Add(name);
			break;
		default:
			dbNamesMale.Add(name);
			break;
		}
	}
	
	/// <summary>
	/// Takes the name out so GetUniqueName can no longer return it. Gender selection matches
	/// GetUniqueName, so a name locked under the other gender value stays available in its own
	/// pool.
	/// </summary>
	public static void LockUniqueName(int gender, string name) {
		if(dbNamesMale == null) CreateNameDatabaseMale();
		if(dbNamesFemale == null) CreateNameDatabaseFemale();
		switch(gender) {
		case 1:
			dbNamesFemale.Remove(name);
			break;
		default:
			dbNamesMale.Remove(name);
			break;
		}
	}
	
	/// <summary>
	/// Always rebuilds both pools, even if they already exist, so every earlier release and lock is
	/// dropped. It then locks the first name of each character in the pool under that character's
	/// gender and restarts the Foe counter. A pool holding two gender-1 characters removes both of
	/// their first names from the female list.
	/// </summary>
	public static void Reset(CharPool pool) {
		CreateNameDatabaseMale();
		CreateNameDatabaseFemale();
		for(int i=0,size=pool.GetSize(); i<size; i++) {
			Char chr = pool.GetChar(i);
			int gender = chr.GetGender();
			switch(gender) {
			case 1:
				dbNamesFemale.Remove(chr.GetFirstName());
				break;
			default:
				dbNamesMale.Remove(chr.GetFirstName());
				break;
			}
		}
		counter = 0;
	}
}
