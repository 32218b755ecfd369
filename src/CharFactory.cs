/*
 * Builds Char instances from two binary scenario resources, a class specification and a class
 * template, each cached in a static dictionary after it is read. Create drives the flow: it
 * fetches the specification, constructs the character, fetches the template the specification
 * names, and copies the template's skills and start attributes onto the character. It then adds
 * elite bonuses and raises the character to the requested level. New characters, but not loaded
 * ones, also spend focus points, get random standard equipment and are restored with Rest. Cache
 * entries are never removed.
 */
using UnityEngine;
using System.IO;

public class CharFactory
{
	/// <summary>
	/// Entries are added only after every field was read, so a failed load is retried on the next
	/// request.
	/// </summary>
	protected static System.Collections.Generic.Dictionary<byte,CharClassSpecification> classSpecCache = new System.Collections.Generic.Dictionary<byte,CharClassSpecification>();
	/// <summary>
	/// ReadPersistentClassTemplate adds an entry even when reading failed, so a broken template
	/// stays cached with whatever fields were read before the error.
	/// </summary>
	protected static System.Collections.Generic.Dictionary<byte,ClassTemplate> classTemplateCache = new System.Collections.Generic.Dictionary<byte, ClassTemplate>();
	protected static Attributes lvlUp = new Attributes();
	
	/// <summary>
	/// If the specification fails to load, construction still proceeds with the default-filled
	/// specification that GetCharClassSpecification returns.
	/// </summary>
	public static Char Create(SystemRegistry reg, bool loadedChar, byte classId, int level, string firstName,string displayName,
		                       int posX, int posY, int faction, bool flagKeyChar, int eliteLvl, bool flagSummoned, bool flagWithGameObjects,
		                       int lvlEquipment)
	{
		CharClassSpecification spec = GetCharClassSpecification(reg,classId);
		// The speed is an integer divided by 1000, so 150 becomes 0.15f.
		Char chr = new Char(reg,spec.classImageName, spec.classId, firstName, displayName,spec.gender,faction,flagKeyChar,eliteLvl,flagSummoned,
					   (float)spec.frameSequenceSpeed/1000f,flagWithGameObjects);
		chr.SetXY(posX,posY);
		chr.focus.IncPoints(Focus.GetPointsForLevelUp(0,1)); // add start points in Focus Pool
		chr.SetRangeType(spec.rangeType);
		chr.SetHireFee(spec.hireFee);
		chr.SetRace(spec.race);
		chr.className = spec.className;
		// Must be set before ApplyClassTemplate, because PromoteToEliteUnit looks the template up
		// again through chr.GetTemplateId().
		chr.templateId = spec.templateId;
		chr.SetGameObjectName();
		
		ClassTemplate templ = GetClassTemplate(reg,spec.templateId);
		// ApplyClassTemplate assigns rather than adds attributes, so it has to run before
		// ForceLvlUp or it would overwrite the levelled values.
		ApplyClassTemplate(reg,chr, templ);
		chr.ForceLvlUp(level);
		if(!loadedChar) {
			chr.focus.DistributeFocusPoints(chr); // allocate start points in Focus Pool
			if(lvlEquipment > 0) {
				ApplyStandardEquipment(reg,chr, templ, lvlEquipment);
			}
			chr.Rest();
		}
		
		return chr;
	}
	
	public static ClassTemplate GetClassTemplate(SystemRegistry reg, byte templateId)
	{
		ClassTemplate templ = null;
		if(classTemplateCache.ContainsKey(templateId)) { // Cache
			templ = classTemplateCache[templateId];
		}
		if(templ == null) {
			templ = ReadPersistentClassTemplate(reg,templateId); // new instance from file
		}
		return templ;
	}
	
	/// <summary>
	/// A missing resource leaves textFile null; the exception is caught and logged, and the caller
	/// gets an uncached specification with default fields.
	/// </summary>
	public static CharClassSpecification GetCharClassSpecification(SystemRegistry reg, byte classId)
	{
		CharClassSpecification spec = null;
		if(classSpecCache.ContainsKey(classId)) { // Cache
			spec = classSpecCache[classId];
		}
		if(spec == null) {
			spec = new CharClassSpecification();
			try {
				// Class 7 loads "scenarios/cs7".
				string rid = "cs" + classId;		
				TextAsset textFile = Resources.Load("scenarios/" + rid) as TextAsset;
				System.IO.Stream stream = new MemoryStream(textFile.bytes);
				using(BinaryReader br = new BinaryReader(stream)) {
					// The record has no field markers, so these reads must keep exactly this order
					// and width.
					br.BaseStream.Seek(0,SeekOrigin.Begin);
					spec.classId = br.ReadByte();
					spec.templateId = br.ReadByte();
					spec.className = Platform.ReadJavaString(br);
					spec.race = br.ReadByte();
					spec.gender = br.ReadByte();
					spec.classImageName = Platform.ReadJavaString(br);      
					spec.rangeType = Platform.ReadJavaInt(br);
					spec.hireFee = Platform.ReadJavaInt(br);
					spec.frameSequenceSpeed = Platform.ReadJavaInt(br);
					spec.portraitIndex = br.ReadByte();
					spec.classAbility = br.ReadByte();
					classSpecCache.Add(classId,spec);
					br.Close();
					Resources.UnloadAsset(textFile);
				}
			}
			catch{ Debug.Log(" Problem loading class specification for CLASS_ID=" + classId); }
		}
		return spec;
	}	
	
	/// <summary>
	/// Overwrites the catalogs, attack type, skill slots and base attributes, then layers the elite
	/// bonus on top, so a repeated call resets attributes before the bonus is applied again.
	/// </summary>
	public static void ApplyClassTemplate(SystemRegistry reg,Char chr, ClassTemplate templ)
	{					
		chr.wpnCatalogId = templ.wpnCatalogId;
		chr.armorCatalogId = templ.armorCatalogId;
		chr.SetAtkType(templ.atkType);
		// SPM
		chr.spmMiniList = templ.spmMiniList;
		// Slots are filled after sorting: with six entries the last two sorted ones get no slot,
		// and with two entries slots 2 and 3 keep their old values.
		chr.spmMiniList.SortLvAsc(chr);
		int spmNr = Mathf.Min(templ.spmMiniList.Count, 4);
		for(int i=0;i<spmNr;i++) {
			SPMMini spmMini = (SPMMini)templ.spmMiniList[i];
			chr.spmId[i] = spmMini.spmId;
		}
		// Attributes
		chr.hpMax = templ.startAttributes.GetHPMax();
		chr.hpRegen = templ.startAttributes.GetHPRegen();
		chr.mpMax = templ.startAttributes.GetMPMax();
		chr.mpRegen = templ.startAttributes.GetMPRegen();
		chr.atk = templ.startAttributes.GetAtk();
		chr.pow = templ.startAttributes.GetPow();
		chr.defPhy = templ.startAttributes.GetDefPhy();
		chr.defMag = templ.startAttributes.GetDefMag();
		chr.defBow = templ.startAttributes.GetDefBow();
		chr.aggro = templ.startAttributes.GetAgg();
		chr.critChance = templ.startAttributes.GetCritChance();
		chr.movRange = templ.startAttributes.GetMovRange();
		chr.retaliate = templ.startAttributes.GetRetaliate();
		chr.luck = templ.startAttributes.GetLuck();
		chr.xpBonus = templ.startAttributes.GetXPBonus();
		// Elite Boost
		PromoteToEliteUnit(reg,chr,chr.GetEliteLvl());
		chr.focusPointPriority = templ.focusPointPriority;
	}
	
	/// <summary>
	/// eliteLvl packs two values: the last two decimal digits are the career level, and the
	/// difficulty level is 1 plus the number of full hundreds for any positive eliteLvl. For 203,
	/// career is 3 and difficulty is 3; for 100, career is 0 and difficulty is 2; for 0 nothing
	/// changes. Bonuses are added, so two calls stack.
	/// </summary>
	public static void PromoteToEliteUnit(SystemRegistry reg,Char chr2,int eliteLvl) {
		ClassTemplate templ = CharFactory.GetClassTemplate(reg,chr2.GetTemplateId());
		chr2.SetEliteLvl(eliteLvl);
		int careerLvl = (eliteLvl % 100);
		int difficultyLvl = 0;
		if(eliteLvl > 0) {
			difficultyLvl = 1 + (eliteLvl / 100);
		}		
		// Start HP 40 gives max(25, 20) = 25 per career level, so three career levels add 75;
		// integer division also truncates the terms below, so MP 10 / 3 = 3.
		chr2.hpMax += careerLvl * Mathf.Max(25,templ.startAttributes.hpMax / 2);
		chr2.hpRegen += careerLvl * templ.startAttributes.hpRegen / 2;
		chr2.mpMax += difficultyLvl * (templ.startAttributes.mpMax / 3);
		chr2.atk += difficultyLvl * (templ.startAttributes.atk / 2);
		chr2.pow += difficultyLvl * (templ.startAttributes.pow / 2);
	}
	
	/// <summary>
	/// Each level is drawn from getInt with a floor some levels below lvlEquipment but never under
	/// 1, and a ceiling of lvlEquipment capped at maxLvlUnits. With lvlEquipment 5 and cap 10, the
	/// weapon uses getInt(3, 5), armor getInt(2, 5), boots getInt(1, 5) and the amulet getInt(1,
	/// 5).
	/// </summary>
	public static void ApplyStandardEquipment(SystemRegistry reg, Char chr, ClassTemplate templ, int lvlEquipment)
	{
		// try find equipment mode if config is set via scenario file	
		if(templ.equippedItemTypeWpn != Item.TYPE_WPN_NONE) {
			reg.items.EquipItem(chr,reg.items.GetRandomWpnType(chr,templ.equippedItemTypeWpn), 
		                   (byte)Randomizer.getInt(Mathf.Max(1,lvlEquipment-2), Mathf.Min(reg.game.Cmp().maxLvlUnits,lvlEquipment)));
		}
		if(templ.equippedItemTypeArmor != Item.TYPE_ARMOR_NONE) {
			reg.items.EquipItem(chr,reg.items.GetRandomArmorType(chr,templ.equippedItemTypeArmor), 
		                   (byte)Randomizer.getInt(Mathf.Max(1,lvlEquipment-3), Mathf.Min(reg.game.Cmp().maxLvlUnits,lvlEquipment)));
		}
		// Or find Equipment on Random chance
		if(chr.CanWearAmulet()) {
			if(lvlEquipment>1) {
				// With lvlEquipment 2 and difficulty 0 the roll is getInt(1, 8); higher equipment
				// level or difficulty widens the range above the threshold of 4.
				if(Randomizer.getInt(1,6+lvlEquipment+GameOptions.difficulty) >= 4) {
					reg.items.EquipItem(chr,reg.items.GetRandomAmuletType(chr), 
					               (byte)Randomizer.getInt(Mathf.Max(1,lvlEquipment-6),Mathf.Min(reg.game.Cmp().maxLvlUnits,lvlEquipment)));
				}	
			}
		}
		// Boots have no chance roll.
		if(chr.CanWearBoots()) {
			reg.items.EquipItem(chr,reg.items.GetRandomBootsType(chr),
			               (byte)Randomizer.getInt(Mathf.Max(1,lvlEquipment-4), Mathf.Min(reg.game.Cmp().maxLvlUnits,lvlEquipment)));
		}
	}

	/// <summary>
	/// Layout: four bytes, an int count of skill pairs with two ints each, fifteen start-attribute
	/// ints, two equipment-type bytes, fifteen level-up ints, then an int count of focus priorities
	/// followed by those ints.
	/// </summary>
	protected static ClassTemplate ReadPersistentClassTemplate(SystemRegistry reg,byte templateId)
	{
		ClassTemplate templ = new ClassTemplate();
		try {
			string rid = "ct" + templateId;		
			TextAsset textFile = Resources.Load("scenarios/" + rid) as TextAsset;
			System.IO.Stream stream = new MemoryStream(textFile.bytes);
			using(BinaryReader br = new BinaryReader(stream)) {			
				templ.templateId = br.ReadByte();
				templ.wpnCatalogId = br.ReadByte();
				templ.armorCatalogId = br.ReadByte();
				templ.atkType = br.ReadByte();
				int spmNr = Platform.ReadJavaInt(br);
				for(int i=0;i<spmNr;i++) {
					// C# evaluates arguments left to right, so the first int read becomes the
					// first constructor argument.
					templ.spmMiniList.Add(new SPMMini(Platform.ReadJavaInt(br),Platform.ReadJavaInt(br)));
				}
				// start attributes
				templ.startAttributes.SetHPMax(Platform.ReadJavaInt(br));
				templ.startAttributes.SetHPRegen(Platform.ReadJavaInt(br));
				templ.startAttributes.SetMPMax(Platform.ReadJavaInt(br));
				templ.startAttributes.SetMPRegen(Platform.ReadJavaInt(br));
				templ.startAttributes.SetAtk(Platform.ReadJavaInt(br));
				templ.startAttributes.SetPow(Platform.ReadJavaInt(br));
				templ.startAttributes.SetDefPhy(Platform.ReadJavaInt(br));
				templ.startAttributes.SetDefMag(Platform.ReadJavaInt(br));
				templ.startAttributes.SetDefBow(Platform.ReadJavaInt(br));
				templ.startAttributes.SetAgg(Platform.ReadJavaInt(br));
				templ.startAttributes.SetCritChance(Platform.ReadJavaInt(br));
				templ.startAttributes.SetMovRange(Platform.ReadJavaInt(br));
				templ.startAttributes.SetRetaliate(Platform.ReadJavaInt(br));
				templ.startAttributes.SetLuck(Platform.ReadJavaInt(br));
				templ.startAttributes.SetXPBonus(Platform.ReadJavaInt(br));
				// standard equipment
				templ.equippedItemTypeWpn = br.ReadByte();
				templ.equippedItemTypeArmor = br.ReadByte();
				// lvl up attributes
				templ.lvlUpAttributes.SetHPMax(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetHPRegen(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetMPMax(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetMPRegen(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetAtk(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetPow(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetDefPhy(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetDefMag(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetDefBow(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetAgg(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetCritChance(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetMovRange(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetRetaliate(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetLuck(Platform.ReadJavaInt(br));
				templ.lvlUpAttributes.SetXPBonus(Platform.ReadJavaInt(br));
				// focus point priority loc
				int focusPntNr = Platform.ReadJavaInt(br);
				templ.focusPointPriority = new int[focusPntNr];
				for(int i=0;i<focusPntNr;i++) {
					templ.focusPointPriority[i] = Platform.ReadJavaInt(br);
				}
				br.Close();
				Resources.UnloadAsset(textFile);
			}
		}
		catch{ Debug.Log(" Problem loading class template for TEMPLATE_ID=" + templateId); }
		// Sits outside the try, so a failed read is cached too; cached templates are never null,
		// so GetClassTemplate only reaches this for an id not yet in the dictionary.
		classTemplateCache.Add(templateId,templ);
		return templ;
	}
}
