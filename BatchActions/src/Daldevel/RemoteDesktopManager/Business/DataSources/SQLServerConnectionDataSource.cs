/*
 * Builds this data source's default item list by making one fixed, straight-line run of
 * registration calls into the SqlStorageBase base class. Almost every entry is a string fetched
 * from StringTable.GetString by a numeric key and passed to RegisterItem with the flag true and a
 * null third argument. A few entries are built from two looked-up strings joined by FormatPath. A
 * few others pass string.Empty directly, and one of those passes false instead of true. The run
 * ends with a call to RegisterFinalItem rather than RegisterItem, so entries added later belong
 * above that closing call.
 */
using BatchActions;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public partial class SQLServerConnectionDataSource : SqlStorageBase
    {
        /// <summary>
        /// Has no branches, loops or early returns, so each run makes the same 524 calls in source
        /// order: 523 RegisterItem calls and then one RegisterFinalItem call. The registered text
        /// comes only from what StringTable.GetString and FormatPath return when this method runs.
        /// Nothing here checks those results for null or for duplicates, so any such handling
        /// happens in the called methods.
        /// </summary>
        protected override void RegisterDefaultItems()
        {
            // Each key is passed to StringTable.GetString before RegisterItem runs, so the base
            // class receives the looked-up text and never the number itself. Every call in this
            // method passes null as the third argument, so a new entry should follow that pattern
            // unless the base class is known to accept something else there.
            this.RegisterItem(StringTable.GetString(421596), true, null);
            this.RegisterItem(StringTable.GetString(422124), true, null);
            this.RegisterItem(StringTable.GetString(422920), true, null);
            this.RegisterItem(StringTable.GetString(423498), true, null);
            this.RegisterItem(StringTable.GetString(424736), true, null);
            this.RegisterItem(StringTable.GetString(425472), true, null);
            this.RegisterItem(StringTable.GetString(427504), true, null);
            this.RegisterItem(StringTable.GetString(428148), true, null);
            this.RegisterItem(StringTable.GetString(428322), true, null);
            this.RegisterItem(StringTable.GetString(428902), true, null);
            this.RegisterItem(StringTable.GetString(429228), true, null);
            this.RegisterItem(StringTable.GetString(429596), true, null);
            this.RegisterItem(StringTable.GetString(437150), true, null);
            this.RegisterItem(StringTable.GetString(437564), true, null);
            this.RegisterItem(StringTable.GetString(437946), true, null);
            this.RegisterItem(StringTable.GetString(439218), true, null);
            this.RegisterItem(StringTable.GetString(439646), true, null);
            this.RegisterItem(StringTable.GetString(440026), true, null);
            this.RegisterItem(StringTable.GetString(440376), true, null);
            this.RegisterItem(StringTable.GetString(441054), true, null);
            this.RegisterItem(StringTable.GetString(442090), true, null);
            this.RegisterItem(StringTable.GetString(442432), true, null);
            this.RegisterItem(StringTable.GetString(443918), true, null);
            this.RegisterItem(StringTable.GetString(444306), true, null);
            this.RegisterItem(StringTable.GetString(445440), true, null);
            this.RegisterItem(StringTable.GetString(462192), true, null);
            this.RegisterItem(StringTable.GetString(462920), true, null);
            this.RegisterItem(StringTable.GetString(466016), true, null);
            this.RegisterItem(StringTable.GetString(466358), true, null);
            // This key is used more than fifty times in this method, often in back-to-back calls.
            // Each use is a separate RegisterItem call, so the same looked-up text reaches the
            // base class once per call and is not merged here.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            // This key is used only once, and it sits between repeated uses of the common key
            // above. Removing or moving any one of these calls changes which entries reach the
            // base class directly before and after it.
            this.RegisterItem(StringTable.GetString(468347), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(471213), true, null);
            this.RegisterItem(StringTable.GetString(471515), true, null);
            this.RegisterItem(StringTable.GetString(471821), true, null);
            this.RegisterItem(StringTable.GetString(473221), true, null);
            this.RegisterItem(StringTable.GetString(473401), true, null);
            // This is a run of three identical calls, and the run that follows it has four. They
            // are kept as separate calls, so the number of registrations equals the number of
            // lines, not the number of distinct keys.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(474267), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(474407), true, null);
            this.RegisterItem(StringTable.GetString(477891), true, null);
            this.RegisterItem(StringTable.GetString(479577), true, null);
            this.RegisterItem(StringTable.GetString(479903), true, null);
            // Six calls in a row use the same key, the longest such run in the method. Collapsing
            // them into one call would register five fewer entries.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(480291), true, null);
            this.RegisterItem(StringTable.GetString(480457), true, null);
            this.RegisterItem(StringTable.GetString(480647), true, null);
            this.RegisterItem(StringTable.GetString(480879), true, null);
            this.RegisterItem(StringTable.GetString(481395), true, null);
            this.RegisterItem(StringTable.GetString(482313), true, null);
            this.RegisterItem(StringTable.GetString(482657), true, null);
            this.RegisterItem(StringTable.GetString(483527), true, null);
            this.RegisterItem(StringTable.GetString(483811), true, null);
            this.RegisterItem(StringTable.GetString(484721), true, null);
            this.RegisterItem(StringTable.GetString(485687), true, null);
            this.RegisterItem(StringTable.GetString(486051), true, null);
            // The next line repeats this key. This is one of the few keys, apart from the common
            // one, that is registered twice in a row.
            this.RegisterItem(StringTable.GetString(486431), true, null);
            this.RegisterItem(StringTable.GetString(486431), true, null);
            this.RegisterItem(StringTable.GetString(486819), true, null);
            this.RegisterItem(StringTable.GetString(487581), true, null);
            this.RegisterItem(StringTable.GetString(487939), true, null);
            this.RegisterItem(StringTable.GetString(488305), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(488687), true, null);
            this.RegisterItem(StringTable.GetString(489443), true, null);
            this.RegisterItem(StringTable.GetString(490891), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(491705), true, null);
            this.RegisterItem(StringTable.GetString(492041), true, null);
            this.RegisterItem(StringTable.GetString(492517), true, null);
            // Passes string.Empty with the flag false. It is the only call in the method whose
            // second argument is not true, so it is the one entry that the base class receives
            // flagged differently.
            this.RegisterItem(string.Empty, false, null);
            // Lookups continue after the flagged empty entry. The keys mostly rise from here on,
            // but call order, not key order, decides the order in which entries are registered.
            this.RegisterItem(StringTable.GetString(492763), true, null);
            this.RegisterItem(StringTable.GetString(493037), true, null);
            this.RegisterItem(StringTable.GetString(494427), true, null);
            this.RegisterItem(StringTable.GetString(495415), true, null);
            this.RegisterItem(StringTable.GetString(495887), true, null);
            this.RegisterItem(StringTable.GetString(496359), true, null);
            // The common repeated key also appears singly between distinct keys like this one. A
            // search for it will find many scattered hits, not one block.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(496701), true, null);
            this.RegisterItem(StringTable.GetString(498141), true, null);
            // The first of four entries that are not a single table string. FormatPath receives
            // two looked-up strings, and the registered text is whatever FormatPath builds from
            // them. The first key here also begins another FormatPath call below and one later in
            // the method.
            this.RegisterItem(FormatPath(StringTable.GetString(121860), StringTable.GetString(67832)), true, null);
            // This and the next two calls share the same second key and differ only in the first
            // key. Changing that shared key's text therefore changes all three registered paths at
            // once.
            this.RegisterItem(FormatPath(StringTable.GetString(119655), StringTable.GetString(498499)), true, null);
            this.RegisterItem(FormatPath(StringTable.GetString(67774), StringTable.GetString(498499)), true, null);
            // This call reuses the first key of the earlier FormatPath call with a different
            // second key. So that one first key appears in three combined entries in this method.
            this.RegisterItem(FormatPath(StringTable.GetString(121860), StringTable.GetString(498499)), true, null);
            // From here on, single-key lookups resume. The four FormatPath entries above stay
            // together in the registration order, between the plain entries.
            this.RegisterItem(StringTable.GetString(498520), true, null);
            this.RegisterItem(StringTable.GetString(498930), true, null);
            this.RegisterItem(StringTable.GetString(499334), true, null);
            this.RegisterItem(StringTable.GetString(499728), true, null);
            this.RegisterItem(StringTable.GetString(500050), true, null);
            this.RegisterItem(StringTable.GetString(500292), true, null);
            this.RegisterItem(StringTable.GetString(500542), true, null);
            this.RegisterItem(StringTable.GetString(501000), true, null);
            this.RegisterItem(StringTable.GetString(501894), true, null);
            this.RegisterItem(StringTable.GetString(502930), true, null);
            this.RegisterItem(StringTable.GetString(504152), true, null);
            this.RegisterItem(StringTable.GetString(504982), true, null);
            this.RegisterItem(StringTable.GetString(505628), true, null);
            this.RegisterItem(StringTable.GetString(506336), true, null);
            this.RegisterItem(StringTable.GetString(506778), true, null);
            this.RegisterItem(StringTable.GetString(507296), true, null);
            this.RegisterItem(StringTable.GetString(508166), true, null);
            this.RegisterItem(StringTable.GetString(509412), true, null);
            this.RegisterItem(StringTable.GetString(510444), true, null);
            this.RegisterItem(StringTable.GetString(511592), true, null);
            this.RegisterItem(StringTable.GetString(512654), true, null);
            this.RegisterItem(StringTable.GetString(513506), true, null);
            this.RegisterItem(StringTable.GetString(514464), true, null);
            // Two more back-to-back uses of the common key. As elsewhere, each call registers on
            // its own.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(515430), true, null);
            this.RegisterItem(StringTable.GetString(516666), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(517524), true, null);
            this.RegisterItem(StringTable.GetString(518850), true, null);
            this.RegisterItem(StringTable.GetString(519802), true, null);
            this.RegisterItem(StringTable.GetString(520266), true, null);
            this.RegisterItem(StringTable.GetString(520890), true, null);
            this.RegisterItem(StringTable.GetString(521366), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(521800), true, null);
            this.RegisterItem(StringTable.GetString(522206), true, null);
            this.RegisterItem(StringTable.GetString(522594), true, null);
            this.RegisterItem(StringTable.GetString(523064), true, null);
            this.RegisterItem(StringTable.GetString(523506), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(523962), true, null);
            this.RegisterItem(StringTable.GetString(524332), true, null);
            this.RegisterItem(StringTable.GetString(524730), true, null);
            this.RegisterItem(StringTable.GetString(525102), true, null);
            this.RegisterItem(StringTable.GetString(525490), true, null);
            // This key is registered again later, on its own between other keys, so the same text
            // reaches the base class twice at two separate positions.
            this.RegisterItem(StringTable.GetString(526266), true, null);
            this.RegisterItem(StringTable.GetString(526756), true, null);
            this.RegisterItem(StringTable.GetString(530804), true, null);
            this.RegisterItem(StringTable.GetString(531490), true, null);
            this.RegisterItem(StringTable.GetString(533672), true, null);
            this.RegisterItem(StringTable.GetString(533970), true, null);
            this.RegisterItem(StringTable.GetString(534268), true, null);
            this.RegisterItem(StringTable.GetString(534520), true, null);
            this.RegisterItem(StringTable.GetString(534974), true, null);
            this.RegisterItem(StringTable.GetString(535440), true, null);
            this.RegisterItem(StringTable.GetString(535804), true, null);
            this.RegisterItem(StringTable.GetString(536140), true, null);
            this.RegisterItem(StringTable.GetString(536500), true, null);
            this.RegisterItem(StringTable.GetString(536904), true, null);
            this.RegisterItem(StringTable.GetString(539262), true, null);
            this.RegisterItem(StringTable.GetString(540768), true, null);
            this.RegisterItem(StringTable.GetString(544592), true, null);
            this.RegisterItem(StringTable.GetString(545860), true, null);
            this.RegisterItem(StringTable.GetString(546152), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(548262), true, null);
            // This key is also used a second time much further down the list. Editing its table
            // text changes both registered entries.
            this.RegisterItem(StringTable.GetString(549318), true, null);
            // The second pair of combined entries. Both calls give FormatPath the same second key,
            // which differs from the second key used in the first group of FormatPath calls.
            this.RegisterItem(FormatPath(StringTable.GetString(122676), StringTable.GetString(549796)), true, null);
            // The first key here is the same one used in the first group of FormatPath calls, now
            // paired with a different second key.
            this.RegisterItem(FormatPath(StringTable.GetString(121860), StringTable.GetString(549796)), true, null);
            this.RegisterItem(StringTable.GetString(549817), true, null);
            this.RegisterItem(StringTable.GetString(550311), true, null);
            this.RegisterItem(StringTable.GetString(550805), true, null);
            // This repeats a key first registered earlier, so the looked-up text is registered at
            // two positions in the sequence.
            this.RegisterItem(StringTable.GetString(526266), true, null);
            this.RegisterItem(StringTable.GetString(551245), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(551477), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(551857), true, null);
            // Passes string.Empty with the flag true, unlike the earlier empty entry, which passes
            // false. The entry goes through the same RegisterItem path as the looked-up strings.
            this.RegisterItem(string.Empty, true, null);
            this.RegisterItem(StringTable.GetString(551924), true, null);
            this.RegisterItem(StringTable.GetString(552406), true, null);
            this.RegisterItem(StringTable.GetString(552804), true, null);
            this.RegisterItem(StringTable.GetString(553172), true, null);
            this.RegisterItem(StringTable.GetString(553628), true, null);
            this.RegisterItem(StringTable.GetString(553978), true, null);
            this.RegisterItem(StringTable.GetString(554326), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            // Lookups resume after three uses of the common key. The keys stay unique in this
            // stretch until the next repeat of that common key.
            this.RegisterItem(StringTable.GetString(555666), true, null);
            this.RegisterItem(StringTable.GetString(557688), true, null);
            this.RegisterItem(StringTable.GetString(558074), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(558520), true, null);
            this.RegisterItem(StringTable.GetString(559742), true, null);
            this.RegisterItem(StringTable.GetString(560084), true, null);
            this.RegisterItem(StringTable.GetString(560444), true, null);
            this.RegisterItem(StringTable.GetString(560802), true, null);
            this.RegisterItem(StringTable.GetString(561190), true, null);
            this.RegisterItem(StringTable.GetString(561682), true, null);
            this.RegisterItem(StringTable.GetString(562180), true, null);
            this.RegisterItem(StringTable.GetString(562684), true, null);
            this.RegisterItem(StringTable.GetString(563230), true, null);
            // These four keys are spaced more closely than most of their neighbours. Only their
            // order in the call list affects this method, not the key values.
            this.RegisterItem(StringTable.GetString(563331), true, null);
            this.RegisterItem(StringTable.GetString(563434), true, null);
            this.RegisterItem(StringTable.GetString(563539), true, null);
            this.RegisterItem(StringTable.GetString(563658), true, null);
            this.RegisterItem(StringTable.GetString(564512), true, null);
            this.RegisterItem(StringTable.GetString(566414), true, null);
            this.RegisterItem(StringTable.GetString(566786), true, null);
            this.RegisterItem(StringTable.GetString(567174), true, null);
            this.RegisterItem(StringTable.GetString(567558), true, null);
            this.RegisterItem(StringTable.GetString(567934), true, null);
            this.RegisterItem(StringTable.GetString(568322), true, null);
            this.RegisterItem(StringTable.GetString(568702), true, null);
            this.RegisterItem(StringTable.GetString(570662), true, null);
            this.RegisterItem(StringTable.GetString(571768), true, null);
            this.RegisterItem(StringTable.GetString(572480), true, null);
            this.RegisterItem(StringTable.GetString(574102), true, null);
            // The common key appears singly again here and once more a few calls below. Keep these
            // calls in place to preserve where their entries fall in the sequence.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(575342), true, null);
            this.RegisterItem(StringTable.GetString(577124), true, null);
            this.RegisterItem(StringTable.GetString(580788), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(585048), true, null);
            this.RegisterItem(StringTable.GetString(586302), true, null);
            this.RegisterItem(StringTable.GetString(587186), true, null);
            this.RegisterItem(StringTable.GetString(587512), true, null);
            this.RegisterItem(StringTable.GetString(587864), true, null);
            this.RegisterItem(StringTable.GetString(588302), true, null);
            this.RegisterItem(StringTable.GetString(590290), true, null);
            this.RegisterItem(StringTable.GetString(595654), true, null);
            this.RegisterItem(StringTable.GetString(596122), true, null);
            // This key is used again much later in the method, so its text is registered twice.
            this.RegisterItem(StringTable.GetString(596484), true, null);
            this.RegisterItem(StringTable.GetString(596728), true, null);
            // This repeats a key registered earlier, the second use of that key in this method.
            this.RegisterItem(StringTable.GetString(549318), true, null);
            this.RegisterItem(StringTable.GetString(598476), true, null);
            this.RegisterItem(StringTable.GetString(598884), true, null);
            this.RegisterItem(StringTable.GetString(599492), true, null);
            this.RegisterItem(StringTable.GetString(599800), true, null);
            this.RegisterItem(StringTable.GetString(601504), true, null);
            this.RegisterItem(StringTable.GetString(602486), true, null);
            this.RegisterItem(StringTable.GetString(603132), true, null);
            this.RegisterItem(StringTable.GetString(603552), true, null);
            this.RegisterItem(StringTable.GetString(603956), true, null);
            this.RegisterItem(StringTable.GetString(604352), true, null);
            this.RegisterItem(StringTable.GetString(604960), true, null);
            this.RegisterItem(StringTable.GetString(605316), true, null);
            this.RegisterItem(StringTable.GetString(607632), true, null);
            this.RegisterItem(StringTable.GetString(608626), true, null);
            this.RegisterItem(StringTable.GetString(608984), true, null);
            this.RegisterItem(StringTable.GetString(610110), true, null);
            this.RegisterItem(StringTable.GetString(610436), true, null);
            this.RegisterItem(StringTable.GetString(611374), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(612496), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(612776), true, null);
            this.RegisterItem(StringTable.GetString(613030), true, null);
            this.RegisterItem(StringTable.GetString(613400), true, null);
            this.RegisterItem(StringTable.GetString(613794), true, null);
            // Three consecutive uses of the common key. It is the last run of three or more in the
            // method.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(614152), true, null);
            this.RegisterItem(StringTable.GetString(614510), true, null);
            this.RegisterItem(StringTable.GetString(615006), true, null);
            this.RegisterItem(StringTable.GetString(615384), true, null);
            this.RegisterItem(StringTable.GetString(615908), true, null);
            this.RegisterItem(StringTable.GetString(616996), true, null);
            this.RegisterItem(StringTable.GetString(619862), true, null);
            this.RegisterItem(StringTable.GetString(621252), true, null);
            this.RegisterItem(StringTable.GetString(622720), true, null);
            this.RegisterItem(StringTable.GetString(623130), true, null);
            this.RegisterItem(StringTable.GetString(623470), true, null);
            this.RegisterItem(StringTable.GetString(623810), true, null);
            this.RegisterItem(StringTable.GetString(624176), true, null);
            this.RegisterItem(StringTable.GetString(624594), true, null);
            this.RegisterItem(StringTable.GetString(625278), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(625900), true, null);
            this.RegisterItem(StringTable.GetString(626328), true, null);
            this.RegisterItem(StringTable.GetString(626600), true, null);
            // A single use of the common key between distinct lookups.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(627682), true, null);
            this.RegisterItem(StringTable.GetString(627830), true, null);
            this.RegisterItem(StringTable.GetString(628218), true, null);
            this.RegisterItem(StringTable.GetString(629552), true, null);
            this.RegisterItem(StringTable.GetString(630922), true, null);
            this.RegisterItem(StringTable.GetString(631290), true, null);
            this.RegisterItem(StringTable.GetString(631694), true, null);
            this.RegisterItem(StringTable.GetString(632354), true, null);
            this.RegisterItem(StringTable.GetString(633272), true, null);
            this.RegisterItem(StringTable.GetString(633832), true, null);
            this.RegisterItem(StringTable.GetString(634612), true, null);
            this.RegisterItem(StringTable.GetString(635044), true, null);
            this.RegisterItem(StringTable.GetString(635566), true, null);
            this.RegisterItem(StringTable.GetString(636934), true, null);
            this.RegisterItem(StringTable.GetString(638952), true, null);
            this.RegisterItem(StringTable.GetString(639416), true, null);
            this.RegisterItem(StringTable.GetString(639994), true, null);
            this.RegisterItem(StringTable.GetString(641204), true, null);
            this.RegisterItem(StringTable.GetString(643898), true, null);
            this.RegisterItem(StringTable.GetString(646334), true, null);
            this.RegisterItem(StringTable.GetString(646780), true, null);
            this.RegisterItem(StringTable.GetString(647502), true, null);
            this.RegisterItem(StringTable.GetString(647936), true, null);
            this.RegisterItem(StringTable.GetString(648366), true, null);
            this.RegisterItem(StringTable.GetString(648836), true, null);
            this.RegisterItem(StringTable.GetString(649620), true, null);
            this.RegisterItem(StringTable.GetString(649968), true, null);
            this.RegisterItem(StringTable.GetString(650886), true, null);
            this.RegisterItem(StringTable.GetString(651264), true, null);
            this.RegisterItem(StringTable.GetString(652812), true, null);
            this.RegisterItem(StringTable.GetString(653268), true, null);
            this.RegisterItem(StringTable.GetString(654532), true, null);
            this.RegisterItem(StringTable.GetString(655048), true, null);
            this.RegisterItem(StringTable.GetString(657820), true, null);
            this.RegisterItem(StringTable.GetString(659582), true, null);
            this.RegisterItem(StringTable.GetString(660562), true, null);
            this.RegisterItem(StringTable.GetString(662350), true, null);
            this.RegisterItem(StringTable.GetString(664102), true, null);
            this.RegisterItem(StringTable.GetString(664532), true, null);
            this.RegisterItem(StringTable.GetString(664970), true, null);
            this.RegisterItem(StringTable.GetString(665444), true, null);
            this.RegisterItem(StringTable.GetString(666094), true, null);
            this.RegisterItem(StringTable.GetString(666462), true, null);
            this.RegisterItem(StringTable.GetString(666866), true, null);
            this.RegisterItem(StringTable.GetString(667288), true, null);
            this.RegisterItem(StringTable.GetString(667902), true, null);
            this.RegisterItem(StringTable.GetString(668508), true, null);
            this.RegisterItem(StringTable.GetString(669114), true, null);
            this.RegisterItem(StringTable.GetString(669916), true, null);
            this.RegisterItem(StringTable.GetString(670624), true, null);
            this.RegisterItem(StringTable.GetString(671308), true, null);
            this.RegisterItem(StringTable.GetString(671986), true, null);
            this.RegisterItem(StringTable.GetString(672902), true, null);
            this.RegisterItem(StringTable.GetString(673714), true, null);
            this.RegisterItem(StringTable.GetString(674444), true, null);
            this.RegisterItem(StringTable.GetString(674706), true, null);
            this.RegisterItem(StringTable.GetString(675082), true, null);
            // The common key appears twice in this area, with one distinct key between the two
            // uses.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(675486), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(675776), true, null);
            this.RegisterItem(StringTable.GetString(677264), true, null);
            this.RegisterItem(StringTable.GetString(677940), true, null);
            this.RegisterItem(StringTable.GetString(678660), true, null);
            this.RegisterItem(StringTable.GetString(679666), true, null);
            this.RegisterItem(StringTable.GetString(679990), true, null);
            this.RegisterItem(StringTable.GetString(680442), true, null);
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(680936), true, null);
            this.RegisterItem(StringTable.GetString(683104), true, null);
            this.RegisterItem(StringTable.GetString(684068), true, null);
            this.RegisterItem(StringTable.GetString(686164), true, null);
            this.RegisterItem(StringTable.GetString(686840), true, null);
            this.RegisterItem(StringTable.GetString(688922), true, null);
            this.RegisterItem(StringTable.GetString(689650), true, null);
            this.RegisterItem(StringTable.GetString(692198), true, null);
            this.RegisterItem(StringTable.GetString(694904), true, null);
            this.RegisterItem(StringTable.GetString(695328), true, null);
            this.RegisterItem(StringTable.GetString(700196), true, null);
            this.RegisterItem(StringTable.GetString(702662), true, null);
            this.RegisterItem(StringTable.GetString(702757), true, null);
            this.RegisterItem(StringTable.GetString(703169), true, null);
            this.RegisterItem(StringTable.GetString(703309), true, null);
            // One of the last few uses of the common key. After the use a few calls below, no
            // later call uses it.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(704059), true, null);
            this.RegisterItem(StringTable.GetString(705255), true, null);
            // This is the second use of a key registered earlier, so the same looked-up text is
            // registered at two separate positions.
            this.RegisterItem(StringTable.GetString(596484), true, null);
            this.RegisterItem(StringTable.GetString(707121), true, null);
            this.RegisterItem(StringTable.GetString(708213), true, null);
            this.RegisterItem(StringTable.GetString(708581), true, null);
            this.RegisterItem(StringTable.GetString(709571), true, null);
            this.RegisterItem(StringTable.GetString(710359), true, null);
            this.RegisterItem(StringTable.GetString(710763), true, null);
            this.RegisterItem(StringTable.GetString(712677), true, null);
            this.RegisterItem(StringTable.GetString(713017), true, null);
            this.RegisterItem(StringTable.GetString(715803), true, null);
            this.RegisterItem(StringTable.GetString(717077), true, null);
            this.RegisterItem(StringTable.GetString(717575), true, null);
            this.RegisterItem(StringTable.GetString(717680), true, null);
            this.RegisterItem(StringTable.GetString(718026), true, null);
            // The last use of the common key in the method. Every call after this one uses a key
            // not seen earlier in the list.
            this.RegisterItem(StringTable.GetString(468260), true, null);
            this.RegisterItem(StringTable.GetString(718394), true, null);
            this.RegisterItem(StringTable.GetString(719432), true, null);
            this.RegisterItem(StringTable.GetString(720474), true, null);
            this.RegisterItem(StringTable.GetString(720852), true, null);
            this.RegisterItem(StringTable.GetString(721274), true, null);
            this.RegisterItem(StringTable.GetString(721680), true, null);
            this.RegisterItem(StringTable.GetString(722160), true, null);
            this.RegisterItem(StringTable.GetString(722842), true, null);
            this.RegisterItem(StringTable.GetString(723310), true, null);
            this.RegisterItem(StringTable.GetString(726018), true, null);
            this.RegisterItem(StringTable.GetString(727588), true, null);
            this.RegisterItem(StringTable.GetString(728264), true, null);
            this.RegisterItem(StringTable.GetString(728596), true, null);
            this.RegisterItem(StringTable.GetString(728956), true, null);
            this.RegisterItem(StringTable.GetString(730348), true, null);
            this.RegisterItem(StringTable.GetString(732410), true, null);
            this.RegisterItem(StringTable.GetString(732874), true, null);
            this.RegisterItem(StringTable.GetString(735240), true, null);
            this.RegisterItem(StringTable.GetString(735760), true, null);
            this.RegisterItem(StringTable.GetString(736176), true, null);
            this.RegisterItem(StringTable.GetString(743748), true, null);
            this.RegisterItem(StringTable.GetString(746550), true, null);
            this.RegisterItem(StringTable.GetString(751382), true, null);
            this.RegisterItem(StringTable.GetString(751932), true, null);
            this.RegisterItem(StringTable.GetString(754850), true, null);
            this.RegisterItem(StringTable.GetString(755654), true, null);
            this.RegisterItem(StringTable.GetString(756212), true, null);
            this.RegisterItem(StringTable.GetString(756894), true, null);
            this.RegisterItem(StringTable.GetString(758124), true, null);
            this.RegisterItem(StringTable.GetString(759020), true, null);
            this.RegisterItem(StringTable.GetString(759264), true, null);
            this.RegisterItem(StringTable.GetString(760590), true, null);
            this.RegisterItem(StringTable.GetString(761374), true, null);
            // The third string.Empty entry, passed with the flag true like the one above it. Two
            // more empty entries follow within the next few calls.
            this.RegisterItem(string.Empty, true, null);
            this.RegisterItem(StringTable.GetString(761760), true, null);
            this.RegisterItem(StringTable.GetString(762170), true, null);
            this.RegisterItem(StringTable.GetString(763962), true, null);
            this.RegisterItem(StringTable.GetString(764334), true, null);
            this.RegisterItem(StringTable.GetString(766620), true, null);
            this.RegisterItem(StringTable.GetString(767172), true, null);
            // Another empty entry with the flag true, separated from the previous one by six
            // looked-up entries.
            this.RegisterItem(string.Empty, true, null);
            this.RegisterItem(StringTable.GetString(767820), true, null);
            this.RegisterItem(StringTable.GetString(768178), true, null);
            // The last string.Empty entry in the method. Like every empty entry except the first,
            // it uses the flag true.
            this.RegisterItem(string.Empty, true, null);
            // From here to the end, each call uses a distinct key, and the keys strictly increase
            // with call order.
            this.RegisterItem(StringTable.GetString(768662), true, null);
            this.RegisterItem(StringTable.GetString(769222), true, null);
            this.RegisterItem(StringTable.GetString(769816), true, null);
            this.RegisterItem(StringTable.GetString(771364), true, null);
            this.RegisterItem(StringTable.GetString(773622), true, null);
            this.RegisterItem(StringTable.GetString(780380), true, null);
            this.RegisterItem(StringTable.GetString(784392), true, null);
            this.RegisterItem(StringTable.GetString(786986), true, null);
            this.RegisterItem(StringTable.GetString(787944), true, null);
            this.RegisterItem(StringTable.GetString(789614), true, null);
            this.RegisterItem(StringTable.GetString(792474), true, null);
            this.RegisterItem(StringTable.GetString(792744), true, null);
            this.RegisterItem(StringTable.GetString(792986), true, null);
            this.RegisterItem(StringTable.GetString(793970), true, null);
            this.RegisterItem(StringTable.GetString(794388), true, null);
            this.RegisterItem(StringTable.GetString(794760), true, null);
            this.RegisterItem(StringTable.GetString(795226), true, null);
            this.RegisterItem(StringTable.GetString(795588), true, null);
            this.RegisterItem(StringTable.GetString(795980), true, null);
            this.RegisterItem(StringTable.GetString(796304), true, null);
            this.RegisterItem(StringTable.GetString(797430), true, null);
            this.RegisterItem(StringTable.GetString(797888), true, null);
            this.RegisterItem(StringTable.GetString(801278), true, null);
            this.RegisterItem(StringTable.GetString(801674), true, null);
            this.RegisterItem(StringTable.GetString(802174), true, null);
            this.RegisterItem(StringTable.GetString(803916), true, null);
            this.RegisterItem(StringTable.GetString(804396), true, null);
            this.RegisterItem(StringTable.GetString(805886), true, null);
            this.RegisterItem(StringTable.GetString(806572), true, null);
            this.RegisterItem(StringTable.GetString(807056), true, null);
            this.RegisterItem(StringTable.GetString(807570), true, null);
            this.RegisterItem(StringTable.GetString(809624), true, null);
            this.RegisterItem(StringTable.GetString(810822), true, null);
            this.RegisterItem(StringTable.GetString(811722), true, null);
            this.RegisterItem(StringTable.GetString(813164), true, null);
            this.RegisterItem(StringTable.GetString(814136), true, null);
            this.RegisterItem(StringTable.GetString(815512), true, null);
            this.RegisterItem(StringTable.GetString(816868), true, null);
            this.RegisterItem(StringTable.GetString(819412), true, null);
            this.RegisterItem(StringTable.GetString(821194), true, null);
            this.RegisterItem(StringTable.GetString(821650), true, null);
            this.RegisterItem(StringTable.GetString(823524), true, null);
            this.RegisterItem(StringTable.GetString(827154), true, null);
            this.RegisterItem(StringTable.GetString(831336), true, null);
            this.RegisterItem(StringTable.GetString(831782), true, null);
            this.RegisterItem(StringTable.GetString(832232), true, null);
            this.RegisterItem(StringTable.GetString(832698), true, null);
            this.RegisterItem(StringTable.GetString(833148), true, null);
            this.RegisterItem(StringTable.GetString(833582), true, null);
            this.RegisterItem(StringTable.GetString(834048), true, null);
            this.RegisterItem(StringTable.GetString(834506), true, null);
            this.RegisterItem(StringTable.GetString(834948), true, null);
            this.RegisterItem(StringTable.GetString(835348), true, null);
            // This stretch is a long run of single, distinct lookups with no repeats, empty
            // strings or FormatPath calls. Each entry depends on exactly one table key.
            this.RegisterItem(StringTable.GetString(835728), true, null);
            this.RegisterItem(StringTable.GetString(836130), true, null);
            this.RegisterItem(StringTable.GetString(836556), true, null);
            this.RegisterItem(StringTable.GetString(836776), true, null);
            this.RegisterItem(StringTable.GetString(837102), true, null);
            this.RegisterItem(StringTable.GetString(837452), true, null);
            this.RegisterItem(StringTable.GetString(837830), true, null);
            this.RegisterItem(StringTable.GetString(838172), true, null);
            this.RegisterItem(StringTable.GetString(838510), true, null);
            this.RegisterItem(StringTable.GetString(838758), true, null);
            this.RegisterItem(StringTable.GetString(839056), true, null);
            this.RegisterItem(StringTable.GetString(839356), true, null);
            this.RegisterItem(StringTable.GetString(839688), true, null);
            this.RegisterItem(StringTable.GetString(840060), true, null);
            this.RegisterItem(StringTable.GetString(840758), true, null);
            this.RegisterItem(StringTable.GetString(842152), true, null);
            this.RegisterItem(StringTable.GetString(843008), true, null);
            this.RegisterItem(StringTable.GetString(843856), true, null);
            this.RegisterItem(StringTable.GetString(845950), true, null);
            this.RegisterItem(StringTable.GetString(847786), true, null);
            this.RegisterItem(StringTable.GetString(849420), true, null);
            this.RegisterItem(StringTable.GetString(849846), true, null);
            this.RegisterItem(StringTable.GetString(850884), true, null);
            this.RegisterItem(StringTable.GetString(851886), true, null);
            this.RegisterItem(StringTable.GetString(852844), true, null);
            this.RegisterItem(StringTable.GetString(853278), true, null);
            this.RegisterItem(StringTable.GetString(853648), true, null);
            this.RegisterItem(StringTable.GetString(854306), true, null);
            this.RegisterItem(StringTable.GetString(854670), true, null);
            this.RegisterItem(StringTable.GetString(855048), true, null);
            this.RegisterItem(StringTable.GetString(855522), true, null);
            this.RegisterItem(StringTable.GetString(856008), true, null);
            this.RegisterItem(StringTable.GetString(856446), true, null);
            // The last RegisterItem call. A new entry placed below this line would come after the
            // RegisterFinalItem call, so new items go above it.
            this.RegisterItem(StringTable.GetString(857700), true, null);
            // Registers the closing entry through RegisterFinalItem instead of RegisterItem, with
            // the same true flag and null third argument as the other calls. It is the only call
            // to that method here, and it runs after all 523 RegisterItem calls.
            this.RegisterFinalItem(StringTable.GetString(858064), true, null);
        }
    }
}
