// Stand-in for the game's server: a hero's free talents, the talent books learnt in its free
// slots (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 327's and 421's sub-messages (HeroTalentTreePanelService, TalentTreeLearnPanelService).
        private const int BOOK_LEARN = 0;
        private const int BOOK_QUERY = 1;
        private const int BOOK_FORGET = 2;
        private const int BOOK_LEARNT_QUERY = 3;
        private const int BOOK_HERO_QUERY = 4;
        private const int BOOK_CAN_LEARN_QUERY = 5;
        public const int ERROR_TALENT_BOOK = 3007;

        // The level from which a hero has each free slot (Config/ExtendsXml/TalentBookConfig.xml).
        private static readonly int[] FreeSlotLevels = { 1, FREE_TALENT_LEVEL };
        // The copper a book is learnt for (Config/ExtendsXml/TalentBook.xml, by the book's colour).
        private const long TALENT_BOOK_COPPER = 100;

        // The books each hero has learnt, by slot.
        private readonly Dictionary<ServerViewObj, SortedDictionary<int, string>> mFreeTalents = new Dictionary<ServerViewObj, SortedDictionary<int, string>>();

        /// <summary>
        /// The books the hero has learnt, by slot.
        /// </summary>
        public SortedDictionary<int, string> FreeTalentsOf(ServerViewObj hero)
        {
            lock (mLock)
            {
                SortedDictionary<int, string> slots;
                if (!mFreeTalents.TryGetValue(hero, out slots))
                    mFreeTalents[hero] = slots = new SortedDictionary<int, string>();
                return slots;
            }
        }

        /// <summary>
        /// 327: the sub-message, then 0: the hero, the slot and the book, to learn the book in an
        /// empty slot the hero's level has opened, for the book and its copper; 1: the hero, for its learnt books (421: 1, how many, each slot and book); 2: the
        /// hero and the slot, to forget its book; 3: nothing more, for how many heroes learnt each
        /// book (421: 3, how many, each book and count); 4: a book, for the heroes that learnt it
        /// (421: 4, how many, each hero's config); 5: the hero, for whether it may learn one now
        /// (421: 5, the hero, 1 or 0).
        /// </summary>
        private void OnTalentBook(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            int sub = args.GetInt(0);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            if (sub == BOOK_LEARNT_QUERY || sub == BOOK_HERO_QUERY)
            {
                string book = sub == BOOK_HERO_QUERY ? args.GetString(1) : null;
                List<string> learnt = new List<string>();
                foreach (ServerViewObj held in heroes.Heroes)
                    foreach (string b in FreeTalentsOf(held).Values)
                        learnt.Add(sub == BOOK_HERO_QUERY ? (b == book ? held.GetString("Config") : null) : b);
                learnt.RemoveAll(b => b == null);
                if (sub == BOOK_HERO_QUERY)
                {
                    answer.AddInt(learnt.Count);
                    learnt.ForEach(answer.AddString);
                }
                else
                {
                    List<string> books = new List<string>(new HashSet<string>(learnt));
                    answer.AddInt(books.Count);
                    foreach (string b in books)
                    {
                        answer.AddString(b);
                        answer.AddInt(learnt.FindAll(l => l == b).Count);
                    }
                }
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, answer);
                return;
            }
            string uid = args.GetString(1);
            ServerViewObj hero = heroes.FindHero(uid);
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            SortedDictionary<int, string> slots = FreeTalentsOf(hero);
            int level = hero.GetInt("Level");
            switch (sub)
            {
                case BOOK_LEARN:
                    int slot = args.GetInt(2);
                    string book = args.GetString(3);
                    ServerViewObj item = heroes.FindItem(book);
                    if (slot < 0 || slot >= FreeSlotLevels.Length || level < FreeSlotLevels[slot] || slots.ContainsKey(slot)
                        || Array.IndexOf(TalentBooks, book) < 0 || item == null || item.GetInt("Amount") < 1
                        || slots.ContainsValue(book) || !PayCapital(session.Role, (int)CapitalType.CAPITAL_COPPRE, TALENT_BOOK_COPPER))
                    {
                        SendError(session, ERROR_TALENT_BOOK);
                        return;
                    }
                    SpendItem(session, heroes, item, 1);
                    slots[slot] = book;
                    answer.AddInt(slot);
                    answer.AddString(book);
                    break;
                case BOOK_QUERY:
                    answer.AddInt(slots.Count);
                    foreach (KeyValuePair<int, string> learnt in slots)
                    {
                        answer.AddInt(learnt.Key);
                        answer.AddString(learnt.Value);
                    }
                    break;
                case BOOK_FORGET:
                    int forgotten = args.GetInt(2);
                    if (!slots.Remove(forgotten))
                    {
                        SendError(session, ERROR_TALENT_BOOK);
                        return;
                    }
                    answer.AddString(uid);
                    answer.AddInt(forgotten);
                    break;
                case BOOK_CAN_LEARN_QUERY:
                    bool open = false;
                    for (int i = 0; i < FreeSlotLevels.Length; i++)
                        open |= level >= FreeSlotLevels[i] && !slots.ContainsKey(i);
                    answer.AddString(uid);
                    answer.AddInt(open && Array.Exists(TalentBooks, b => heroes.Amount(b) > 0) ? 1 : 0);
                    break;
                default:
                    Console.WriteLine("GameServer: talent book " + sub + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, answer);
        }
    }
}
