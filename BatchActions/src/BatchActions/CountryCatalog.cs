#pragma warning disable 1591

namespace BatchActions
{
	
	using global::System;
	using global::System.Collections.ObjectModel;
	
	
	/// <summary>
	/// Holds one country list shared by the whole process, filled once by the static constructor,
	/// plus two lookups between a country's code and its display name.
	/// </summary>
	public static class CountryCatalog
	{
		
		#region Fields
		
		/// <summary>
		/// Readonly only fixes the reference. CountryRegistry still exposes Add, so entries added
		/// later through Countries are seen by every lookup below.
		/// </summary>
		private static readonly CountryRegistry<CountryInfo> countries;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Runs once, before the first use of CountryCatalog. Display names come from
		/// BusinessResources at that moment, so they keep the UI culture of the first access and do
		/// not follow a later culture change. An exception thrown here makes every later use of the
		/// class fail with TypeInitializationException.
		/// </summary>
		static CountryCatalog()
		{
			// Entries go in call order and the lookups scan in that order, so the first match
			// wins. Any duplicate name or code further down can never be returned by a lookup.
			countries = new CountryRegistry<CountryInfo>();
			// This placeholder comes first and has an empty code. GetNameByCode returns early on
			// empty input, so its name is never returned by code. Looking up its name returns an
			// empty code, the same result as "not found".
			countries.Add(new CountryInfo(string.Empty, StringTable.GetString(925110)));
			// These few entries sit ahead of the alphabetical run that starts with Afghanistan.
			// Keep them near the top if the list order is shown to users as it stands.
			countries.Add(new CountryInfo(StringTable.GetString(925129), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUnitedStates));
			// Germany, like the other four entries in this head block, appears nowhere in the
			// alphabetical run below. Each of these five therefore has exactly one entry, and
			// moving one into its alphabetical place would not create a duplicate. It would only
			// push that entry later in every scan.
			countries.Add(new CountryInfo(StringTable.GetString(903150), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGermany));
			countries.Add(new CountryInfo(StringTable.GetString(903190), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNetherlands));
			// The scan cost for each entry depends on its position. A name or code lookup for
			// Canada succeeds on the fifth comparison, after the placeholder, United States,
			// Germany and Netherlands. An entry deep in the run needs more than two hundred
			// comparisons.
			countries.Add(new CountryInfo(StringTable.GetString(925134), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCanada));
			// The head block ends here without being in name order: United States, Germany,
			// Netherlands, Canada, United Kingdom. So the list as a whole is unsorted, and no
			// lookup can search it by halving. Both methods stay linear scans.
			countries.Add(new CountryInfo(StringTable.GetString(903544), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUnitedKingdom));
			// From here on the entries are laid out by their resource property names, not by the
			// texts those properties return. In another UI language the on-screen order can differ
			// from this order, and nothing in this class re-sorts the list.
			countries.Add(new CountryInfo(StringTable.GetString(925139), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAfghanistan));
			// Each entry's display text is whatever the resource property returns, not the
			// property name itself. A caller of GetCodeByName must pass that resource text as it
			// read when the list was built. The property name spelled out will not match unless
			// the text happens to be the same.
			countries.Add(new CountryInfo(StringTable.GetString(925144), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAlandIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925149), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAlbania));
			countries.Add(new CountryInfo(StringTable.GetString(925154), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAlgeria));
			countries.Add(new CountryInfo(StringTable.GetString(925159), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAmericanSamoa));
			countries.Add(new CountryInfo(StringTable.GetString(925164), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAndorra));
			countries.Add(new CountryInfo(StringTable.GetString(925169), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAngola));
			countries.Add(new CountryInfo(StringTable.GetString(925174), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAnguilla));
			countries.Add(new CountryInfo(StringTable.GetString(925179), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAntarctica));
			countries.Add(new CountryInfo(StringTable.GetString(925184), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAntiguaAndBarbuda));
			countries.Add(new CountryInfo(StringTable.GetString(925189), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryArgentina));
			countries.Add(new CountryInfo(StringTable.GetString(925194), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryArmenia));
			countries.Add(new CountryInfo(StringTable.GetString(925199), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAruba));
			countries.Add(new CountryInfo(StringTable.GetString(925204), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAustralia));
			countries.Add(new CountryInfo(StringTable.GetString(925209), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAustria));
			countries.Add(new CountryInfo(StringTable.GetString(925214), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryAzerbaijan));
			// Codes come from StringTable keys, and the keys are not all in one sequence. Copy the
			// key exactly when editing an entry rather than following the pattern of its
			// neighbours.
			countries.Add(new CountryInfo(StringTable.GetString(250), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBahamas));
			// Bahrain picks the key run back up after the off-run key used for Bahamas. Codes are
			// tied to keys, not to positions, so moving an Add call only changes which entry a
			// scan reaches first. It never changes the code an entry carries.
			countries.Add(new CountryInfo(StringTable.GetString(925219), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBahrain));
			countries.Add(new CountryInfo(StringTable.GetString(925224), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBangladesh));
			countries.Add(new CountryInfo(StringTable.GetString(925229), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBarbados));
			countries.Add(new CountryInfo(StringTable.GetString(925234), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBelarus));
			countries.Add(new CountryInfo(StringTable.GetString(925239), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBelgium));
			countries.Add(new CountryInfo(StringTable.GetString(925244), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBelize));
			countries.Add(new CountryInfo(StringTable.GetString(925249), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBenin));
			countries.Add(new CountryInfo(StringTable.GetString(925254), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBermuda));
			countries.Add(new CountryInfo(StringTable.GetString(925259), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBhutan));
			countries.Add(new CountryInfo(StringTable.GetString(925264), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBolivia));
			countries.Add(new CountryInfo(StringTable.GetString(925269), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBosniaAndHerzegovina));
			countries.Add(new CountryInfo(StringTable.GetString(925274), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBotswana));
			countries.Add(new CountryInfo(StringTable.GetString(925279), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBouvetIsland));
			countries.Add(new CountryInfo(StringTable.GetString(925284), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBrazil));
			countries.Add(new CountryInfo(StringTable.GetString(925289), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBritishIndianOceanTerritory));
			countries.Add(new CountryInfo(StringTable.GetString(925294), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBruneiDarussalam));
			countries.Add(new CountryInfo(StringTable.GetString(925299), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBulgaria));
			countries.Add(new CountryInfo(StringTable.GetString(925304), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBurkinaFaso));
			countries.Add(new CountryInfo(StringTable.GetString(925309), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryBurundi));
			countries.Add(new CountryInfo(StringTable.GetString(925314), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCambodia));
			countries.Add(new CountryInfo(StringTable.GetString(925319), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCameroon));
			countries.Add(new CountryInfo(StringTable.GetString(925324), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCapeVerde));
			countries.Add(new CountryInfo(StringTable.GetString(925329), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCaymanIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925334), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCentralAfricanRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(925339), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryChad));
			countries.Add(new CountryInfo(StringTable.GetString(925344), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryChile));
			countries.Add(new CountryInfo(StringTable.GetString(925349), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryChina));
			countries.Add(new CountryInfo(StringTable.GetString(925354), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryChristmasIsland));
			countries.Add(new CountryInfo(StringTable.GetString(925359), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCocoskeelingIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925364), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryColombia));
			countries.Add(new CountryInfo(StringTable.GetString(925369), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryComoros));
			// Congo and the Congo Republic entry below are separate entries with separate codes.
			// Their display texts must stay different after upper-casing. Otherwise the second
			// could no longer be found by name, even though GetNameByCode would still find it by
			// its code.
			countries.Add(new CountryInfo(StringTable.GetString(925374), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCongo));
			countries.Add(new CountryInfo(StringTable.GetString(925379), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCongoRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(925384), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCookIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925389), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCosta_Rica));
			countries.Add(new CountryInfo(StringTable.GetString(925394), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCoteIvoire));
			countries.Add(new CountryInfo(StringTable.GetString(925399), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCroatia));
			countries.Add(new CountryInfo(StringTable.GetString(925404), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCuba));
			countries.Add(new CountryInfo(StringTable.GetString(925409), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCyprus));
			countries.Add(new CountryInfo(StringTable.GetString(925414), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryCzechRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(925419), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryDenmark));
			countries.Add(new CountryInfo(StringTable.GetString(925424), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryDjibouti));
			countries.Add(new CountryInfo(StringTable.GetString(925429), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryDominica));
			countries.Add(new CountryInfo(StringTable.GetString(925434), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryDominicanRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(925439), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEcuador));
			countries.Add(new CountryInfo(StringTable.GetString(925444), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEgypt));
			// El Salvador takes its key from outside the run its neighbours use. Egypt and
			// Equatorial Guinea on either side continue that run as if this entry were absent. A
			// maintainer looking for an entry by key cannot infer its place in the list from its
			// key.
			countries.Add(new CountryInfo(StringTable.GetString(903210), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryElSalvador));
			countries.Add(new CountryInfo(StringTable.GetString(925449), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEquatorialGuinea));
			countries.Add(new CountryInfo(StringTable.GetString(925454), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEritrea));
			countries.Add(new CountryInfo(StringTable.GetString(925459), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEstonia));
			countries.Add(new CountryInfo(StringTable.GetString(925464), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryEthiopia));
			countries.Add(new CountryInfo(StringTable.GetString(925469), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFalklandIslandsMalvinas));
			countries.Add(new CountryInfo(StringTable.GetString(925474), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFaroeIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925479), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFiji));
			countries.Add(new CountryInfo(StringTable.GetString(925484), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFinland));
			// France also carries an off-run key, as do Spain, Italy, Poland, Portugal, Russia and
			// Turkey further down. Searching the constructor for a key by following its
			// neighbours' numbers will miss these entries.
			countries.Add(new CountryInfo(StringTable.GetString(903160), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFrance));
			countries.Add(new CountryInfo(StringTable.GetString(925489), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFrenchGuiana));
			countries.Add(new CountryInfo(StringTable.GetString(925494), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFrenchPolynesia));
			countries.Add(new CountryInfo(StringTable.GetString(925499), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryFrenchSouthernTerritories));
			countries.Add(new CountryInfo(StringTable.GetString(925504), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGabon));
			countries.Add(new CountryInfo(StringTable.GetString(925509), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGambia));
			countries.Add(new CountryInfo(StringTable.GetString(925514), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGeorgia));
			countries.Add(new CountryInfo(StringTable.GetString(925519), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGhana));
			countries.Add(new CountryInfo(StringTable.GetString(925524), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGibraltar));
			countries.Add(new CountryInfo(StringTable.GetString(925529), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGreece));
			countries.Add(new CountryInfo(StringTable.GetString(925534), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGreenland));
			countries.Add(new CountryInfo(StringTable.GetString(925539), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGrenada));
			countries.Add(new CountryInfo(StringTable.GetString(925544), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuadeloupe));
			countries.Add(new CountryInfo(StringTable.GetString(925549), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuam));
			countries.Add(new CountryInfo(StringTable.GetString(925554), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuatemala));
			countries.Add(new CountryInfo(StringTable.GetString(925559), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuernsey));
			countries.Add(new CountryInfo(StringTable.GetString(925564), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuinea));
			countries.Add(new CountryInfo(StringTable.GetString(925569), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuineaBissau));
			countries.Add(new CountryInfo(StringTable.GetString(925574), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryGuyana));
			countries.Add(new CountryInfo(StringTable.GetString(925579), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryHaiti));
			countries.Add(new CountryInfo(StringTable.GetString(925584), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryHeardIslandAndMcdonaldIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925589), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryHonduras));
			countries.Add(new CountryInfo(StringTable.GetString(925594), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryHongKong));
			countries.Add(new CountryInfo(StringTable.GetString(903175), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryHungary));
			countries.Add(new CountryInfo(StringTable.GetString(925599), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIceland));
			countries.Add(new CountryInfo(StringTable.GetString(925604), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIndia));
			countries.Add(new CountryInfo(StringTable.GetString(32936), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIndonesia));
			countries.Add(new CountryInfo(StringTable.GetString(925609), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIranIslamicRepublicOf));
			countries.Add(new CountryInfo(StringTable.GetString(925614), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIraq));
			countries.Add(new CountryInfo(StringTable.GetString(925619), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIreland));
			countries.Add(new CountryInfo(StringTable.GetString(925624), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIsleOfMan));
			countries.Add(new CountryInfo(StringTable.GetString(925629), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryIsrael));
			countries.Add(new CountryInfo(StringTable.GetString(903180), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryItaly));
			countries.Add(new CountryInfo(StringTable.GetString(925634), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryJamaica));
			countries.Add(new CountryInfo(StringTable.GetString(925639), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryJapan));
			countries.Add(new CountryInfo(StringTable.GetString(925644), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryJersey));
			countries.Add(new CountryInfo(StringTable.GetString(925649), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryJordan));
			countries.Add(new CountryInfo(StringTable.GetString(925654), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKazakhstan));
			countries.Add(new CountryInfo(StringTable.GetString(925659), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKenya));
			countries.Add(new CountryInfo(StringTable.GetString(925664), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKiribati));
			// The two Korea entries share the same opening words and differ only in the rest of
			// the name. GetCodeByName compares whole upper-cased strings, so it returns the code
			// of the entry whose complete display text matches. An input that matches only the
			// shared opening returns string.Empty.
			countries.Add(new CountryInfo(StringTable.GetString(925669), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKoreaDemocraticPeopleRepublicOf));
			countries.Add(new CountryInfo(StringTable.GetString(925674), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKoreaRepublicOf));
			countries.Add(new CountryInfo(StringTable.GetString(925679), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKuwait));
			countries.Add(new CountryInfo(StringTable.GetString(925684), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryKyrgyzstan));
			countries.Add(new CountryInfo(StringTable.GetString(925689), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLaoPeopleDemocraticRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(925694), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLatvia));
			countries.Add(new CountryInfo(StringTable.GetString(925699), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLebanon));
			countries.Add(new CountryInfo(StringTable.GetString(925704), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLesotho));
			countries.Add(new CountryInfo(StringTable.GetString(925709), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLiberia));
			countries.Add(new CountryInfo(StringTable.GetString(925714), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLibyanArabJamahiriya));
			countries.Add(new CountryInfo(StringTable.GetString(925719), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLiechtenstein));
			countries.Add(new CountryInfo(StringTable.GetString(925724), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLithuania));
			countries.Add(new CountryInfo(StringTable.GetString(925729), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryLuxembourg));
			countries.Add(new CountryInfo(StringTable.GetString(925734), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMacao));
			// Matching needs the complete display text, with no trimming, prefix or partial match.
			// A shortened form of a long name such as this one, or a name with an extra leading
			// space, falls through to the final string.Empty.
			countries.Add(new CountryInfo(StringTable.GetString(925739), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMacedoniaTheFormerYugoslavRepublicOf));
			countries.Add(new CountryInfo(StringTable.GetString(925744), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMadagascar));
			countries.Add(new CountryInfo(StringTable.GetString(925749), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMalawi));
			countries.Add(new CountryInfo(StringTable.GetString(21210), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMalaysia));
			countries.Add(new CountryInfo(StringTable.GetString(925754), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMaldives));
			countries.Add(new CountryInfo(StringTable.GetString(925759), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMali));
			countries.Add(new CountryInfo(StringTable.GetString(925764), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMalta));
			countries.Add(new CountryInfo(StringTable.GetString(925769), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMarshallIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925774), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMartinique));
			countries.Add(new CountryInfo(StringTable.GetString(925779), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMauritania));
			countries.Add(new CountryInfo(StringTable.GetString(925784), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMauritius));
			countries.Add(new CountryInfo(StringTable.GetString(925789), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMayotte));
			countries.Add(new CountryInfo(StringTable.GetString(925794), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMexico));
			countries.Add(new CountryInfo(StringTable.GetString(925799), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMicronesiaFederatedStatesOf));
			countries.Add(new CountryInfo(StringTable.GetString(925804), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMoldova));
			countries.Add(new CountryInfo(StringTable.GetString(925809), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMonaco));
			countries.Add(new CountryInfo(StringTable.GetString(925814), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMongolia));
			countries.Add(new CountryInfo(StringTable.GetString(925819), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMontenegro));
			countries.Add(new CountryInfo(StringTable.GetString(925824), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMontserrat));
			countries.Add(new CountryInfo(StringTable.GetString(925829), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMorocco));
			countries.Add(new CountryInfo(StringTable.GetString(925834), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMozambique));
			countries.Add(new CountryInfo(StringTable.GetString(925839), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryMyanmar));
			countries.Add(new CountryInfo(StringTable.GetString(925844), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNamibia));
			countries.Add(new CountryInfo(StringTable.GetString(925849), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNauru));
			countries.Add(new CountryInfo(StringTable.GetString(925854), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNepal));
			// This entry's resource property name begins with the Netherlands one in the head
			// block. Names are compared as whole strings, though, so an input equal to the
			// Netherlands text stops at the head entry. It never reaches this one, and the reverse
			// holds too.
			countries.Add(new CountryInfo(StringTable.GetString(925859), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNetherlandsAntilles));
			countries.Add(new CountryInfo(StringTable.GetString(925864), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNewCaledonia));
			countries.Add(new CountryInfo(StringTable.GetString(925869), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNewZealand));
			countries.Add(new CountryInfo(StringTable.GetString(925874), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNicaragua));
			countries.Add(new CountryInfo(StringTable.GetString(925879), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNiger));
			countries.Add(new CountryInfo(StringTable.GetString(925884), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNigeria));
			countries.Add(new CountryInfo(StringTable.GetString(925889), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNiue));
			countries.Add(new CountryInfo(StringTable.GetString(925894), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNorfolkIsland));
			countries.Add(new CountryInfo(StringTable.GetString(925899), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNorthernMarianaIslands));
			countries.Add(new CountryInfo(StringTable.GetString(925904), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryNorway));
			countries.Add(new CountryInfo(StringTable.GetString(925909), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryOman));
			countries.Add(new CountryInfo(StringTable.GetString(925914), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPakistan));
			countries.Add(new CountryInfo(StringTable.GetString(925919), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPalau));
			countries.Add(new CountryInfo(StringTable.GetString(925924), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPalestinianTerritoryOccupied));
			countries.Add(new CountryInfo(StringTable.GetString(925929), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPanama));
			countries.Add(new CountryInfo(StringTable.GetString(925934), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPapuaNewGuinea));
			countries.Add(new CountryInfo(StringTable.GetString(925939), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryParaguay));
			countries.Add(new CountryInfo(StringTable.GetString(925944), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPeru));
			countries.Add(new CountryInfo(StringTable.GetString(925949), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPhilippines));
			countries.Add(new CountryInfo(StringTable.GetString(925954), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPitcairn));
			countries.Add(new CountryInfo(StringTable.GetString(903195), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPoland));
			countries.Add(new CountryInfo(StringTable.GetString(903200), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPortugal));
			countries.Add(new CountryInfo(StringTable.GetString(925959), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryPuertoRico));
			countries.Add(new CountryInfo(StringTable.GetString(925964), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryQatar));
			countries.Add(new CountryInfo(StringTable.GetString(925969), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryReunion));
			countries.Add(new CountryInfo(StringTable.GetString(925974), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryRomania));
			countries.Add(new CountryInfo(StringTable.GetString(903205), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryRussia));
			countries.Add(new CountryInfo(StringTable.GetString(925979), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryRwanda));
			countries.Add(new CountryInfo(StringTable.GetString(925984), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintBarthelemy));
			countries.Add(new CountryInfo(StringTable.GetString(925989), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintHelena));
			countries.Add(new CountryInfo(StringTable.GetString(925994), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintKittsAndNevis));
			countries.Add(new CountryInfo(StringTable.GetString(925999), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintLucia));
			countries.Add(new CountryInfo(StringTable.GetString(926004), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintMartin));
			countries.Add(new CountryInfo(StringTable.GetString(926009), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintPierreAndMiquelon));
			countries.Add(new CountryInfo(StringTable.GetString(926014), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaintVincentAndTheGrenadines));
			countries.Add(new CountryInfo(StringTable.GetString(926019), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySamoa));
			countries.Add(new CountryInfo(StringTable.GetString(926024), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySanMarino));
			countries.Add(new CountryInfo(StringTable.GetString(926029), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaoTomeAndPrincipe));
			countries.Add(new CountryInfo(StringTable.GetString(926034), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySaudiArabia));
			countries.Add(new CountryInfo(StringTable.GetString(926039), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySenegal));
			countries.Add(new CountryInfo(StringTable.GetString(926044), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySerbia));
			countries.Add(new CountryInfo(StringTable.GetString(926049), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySeychelles));
			countries.Add(new CountryInfo(StringTable.GetString(926054), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySierraLeone));
			countries.Add(new CountryInfo(StringTable.GetString(926059), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySingapore));
			countries.Add(new CountryInfo(StringTable.GetString(926064), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySlovakia));
			countries.Add(new CountryInfo(StringTable.GetString(926069), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySlovenia));
			countries.Add(new CountryInfo(StringTable.GetString(926074), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySolomonIslands));
			countries.Add(new CountryInfo(StringTable.GetString(926079), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySomalia));
			countries.Add(new CountryInfo(StringTable.GetString(926084), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySouthAfrica));
			countries.Add(new CountryInfo(StringTable.GetString(926089), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySouthGeorgiaAndTheSouthSandwichIslands));
			countries.Add(new CountryInfo(StringTable.GetString(903155), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySpain));
			countries.Add(new CountryInfo(StringTable.GetString(926094), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySriLanka));
			countries.Add(new CountryInfo(StringTable.GetString(926099), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySudan));
			countries.Add(new CountryInfo(StringTable.GetString(926104), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySuriname));
			countries.Add(new CountryInfo(StringTable.GetString(926109), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySvalbardAndJanMayen));
			countries.Add(new CountryInfo(StringTable.GetString(926114), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySwaziland));
			countries.Add(new CountryInfo(StringTable.GetString(926119), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySweden));
			countries.Add(new CountryInfo(StringTable.GetString(926124), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySwitzerland));
			countries.Add(new CountryInfo(StringTable.GetString(926129), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountrySyrianArabRepublic));
			countries.Add(new CountryInfo(StringTable.GetString(926134), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTaiwan));
			countries.Add(new CountryInfo(StringTable.GetString(926139), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTajikistan));
			countries.Add(new CountryInfo(StringTable.GetString(926144), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTanzaniaUnitedRepublicOf));
			countries.Add(new CountryInfo(StringTable.GetString(926149), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryThailand));
			countries.Add(new CountryInfo(StringTable.GetString(926154), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTimorLeste));
			countries.Add(new CountryInfo(StringTable.GetString(926159), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTogo));
			countries.Add(new CountryInfo(StringTable.GetString(926164), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTokelau));
			countries.Add(new CountryInfo(StringTable.GetString(926169), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTonga));
			countries.Add(new CountryInfo(StringTable.GetString(926174), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTrinidadAndTobago));
			countries.Add(new CountryInfo(StringTable.GetString(926179), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTunisia));
			countries.Add(new CountryInfo(StringTable.GetString(903215), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTurkey));
			countries.Add(new CountryInfo(StringTable.GetString(926184), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTurkmenistan));
			countries.Add(new CountryInfo(StringTable.GetString(926189), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTurksAndCaicosIslands));
			countries.Add(new CountryInfo(StringTable.GetString(926194), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryTuvalu));
			countries.Add(new CountryInfo(StringTable.GetString(926199), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUganda));
			countries.Add(new CountryInfo(StringTable.GetString(926204), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUkraine));
			countries.Add(new CountryInfo(StringTable.GetString(926209), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUnitedArabEmirates));
			// This is a different entry from the United States entry at the head of the list. With
			// exact matching and the head scanned first, a lookup for the United States display
			// text returns that head entry's code on the second comparison, right after the
			// placeholder.
			countries.Add(new CountryInfo(StringTable.GetString(926214), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUnitedStatesMinorOutlyingIslands));
			countries.Add(new CountryInfo(StringTable.GetString(926219), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUruguay));
			countries.Add(new CountryInfo(StringTable.GetString(926224), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryUzbekistan));
			countries.Add(new CountryInfo(StringTable.GetString(926229), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVanuatu));
			countries.Add(new CountryInfo(StringTable.GetString(926234), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVaticanCityState));
			countries.Add(new CountryInfo(StringTable.GetString(926239), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVenezuela));
			countries.Add(new CountryInfo(StringTable.GetString(926244), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVietNam));
			countries.Add(new CountryInfo(StringTable.GetString(926249), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVirginIslandsBritish));
			countries.Add(new CountryInfo(StringTable.GetString(926254), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryVirginIslandsUs));
			countries.Add(new CountryInfo(StringTable.GetString(926259), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryWallisAndFutuna));
			countries.Add(new CountryInfo(StringTable.GetString(926264), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryWesternSahara));
			countries.Add(new CountryInfo(StringTable.GetString(926269), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryYemen));
			countries.Add(new CountryInfo(StringTable.GetString(926274), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryZambia));
			// Zimbabwe is the last of the 247 entries, counting the placeholder: 21 from the head
			// block through Azerbaijan plus 225 from Bahamas on. A lookup for this entry, or for
			// input that matches nothing in the unchanged list, compares against all 247 before
			// returning.
			countries.Add(new CountryInfo(StringTable.GetString(926279), Daldevel.RemoteDesktopManager.Properties.BusinessResources.CountryZimbabwe));
		}
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Returns the shared instance, not a copy. Callers see, and can change, the same entries
		/// the lookups use.
		/// </summary>
		public static CountryRegistry<CountryInfo> Countries
		{
			// Reading this getter counts as a use of the class, so the static constructor has
			// finished filling the list before the first value comes back. The getter itself does
			// no work and never builds a new list.
			get
			{
				// Both lookups enumerate through this property rather than the field, but both
				// reach the same object. Any entry a caller adds through the returned reference is
				// scanned by the very next lookup.
				return countries;
			}
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Returns the code of the first entry whose display name matches, ignoring case. Null,
		/// empty, or unmatched input all return string.Empty, so callers cannot tell "no country
		/// selected" from "unknown name".
		/// </summary>
		public static string GetCodeByName(string countryName)
		{
			// Guards against null, which the ToUpper call in the loop would otherwise throw on,
			// and skips the scan for empty input.
			if(string.IsNullOrEmpty(countryName))
			{
				// Only null and the empty string stop here. A name made only of spaces goes
				// through the full scan and ends at the final return, unless some display name
				// upper-cases to exactly the same spaces.
				return string.Empty;
			}
			
			// A linear scan over about 250 entries. Each call does one pass and upper-cases both
			// strings on every step.
			foreach(CountryInfo country in Countries)
			{
				// ToUpper() uses the current culture, so a match depends on the thread culture as
				// well as on the text. Names are localized, so a name saved under one UI language
				// will not match after the language changes.
				if(country.CountryName.ToUpper() == countryName.ToUpper())
				{
					// The code comes back as StringTable produced it during construction, whatever
					// the casing of the input. An all-lower-case name and an all-upper-case name
					// for the same entry both yield the identical code string. Passing that code
					// to GetNameByCode returns the stored display text rather than the caller's
					// spelling.
					return country.CountryCode;
				}
			}
			
			// This line is reached only after every entry has been compared. With the 247
			// constructed entries and nothing added, that means 247 comparisons and 494 ToUpper
			// calls, because the input is upper-cased again on each step instead of once before
			// the loop.
			return string.Empty;
		}
		
		/// <summary>
		/// The mirror of GetCodeByName. It returns the localized display name of the first entry
		/// whose code matches, ignoring case, and string.Empty for null, empty, or unknown codes.
		/// </summary>
		public static string GetNameByCode(string countryCode)
		{
			// Besides avoiding the null exception, this keeps the placeholder's empty code from
			// matching and returning its name.
			if(string.IsNullOrEmpty(countryCode))
			{
				// A code made only of spaces passes this check and is compared like any other. It
				// comes back empty only because no entry's code upper-cases to the same text.
				return string.Empty;
			}
			
			// This scans the same shared list through the property, so codes that callers added
			// are found as well. The five head entries are checked before the alphabetical run, so
			// a lookup for one of them finishes within six comparisons.
			foreach(CountryInfo country in Countries)
			{
				// Comparing codes upper-cased with the invariant culture lets "xx" and "XX" match.
				// The result is a display name in the culture captured when the list was built.
				if(country.CountryCode.ToUpperInvariant() == countryCode.ToUpperInvariant())
				{
					// The name is returned exactly as it was stored when the list was filled.
					// Passing it back to GetCodeByName gives this entry's code, unless an earlier
					// entry's name upper-cases to the same text under the current culture.
					return country.CountryName;
				}
			}
			
			// This returns the same empty result as the early return, so an unknown code and a
			// missing code look the same to the caller. For the unchanged list it is reached only
			// after comparing against all 247 codes, including the placeholder's empty one.
			return string.Empty;
		}
		
		#endregion
	}
}
