// Stand-in for the game's server: the role's styles (message 315, the skin panel's CS_DRESSUP):
// buying a style of the outer city or a flag for silver into the role's style_rec_new, and using a
// style it holds as its inner or outer city's, war flag's, ship's or march's style.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 315's sub-messages (ChangeSkinPanelService.CS_SUB_MSG_*): use a style (1, its kind, its
        // id), and buy one (its id) of the kind each buy names.
        private const int STYLE_USE = 1;
        private static readonly Dictionary<int, int> StyleBuyKinds = new Dictionary<int, int> { { 2, 2 }, { 3, 3 }, { 5, 4 }, { 6, 5 } };
        // The role property that holds the style in use of each kind (STYLE_TYPE 1-5).
        private static readonly string[] StyleProps = { null, "InnerCityStyle", "OuterCityStyle", "WarStyle", "BoatStyle", "MarchStyle" };
        public const string STYLE_REC = RecordNameDefine.STYLE_RECORD;

        // The styles of Config/ExtendsXml/StyleConf.xml: id, kind (Type), whether every role holds
        // it (ObtainMode 1), its silver price (Price at its Level) and that level.
        private static readonly int[,] Styles =
        {
            { 0, 1, 1, 0, 1 },
            { 1, 1, 0, 100, 1 },
            { 0, 2, 1, 0, 1 },
            { 2, 2, 0, 100, 1 },
        };

        partial void ServeSkins()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_STYLE] = OnStyle;
        }

        /// <summary>The styles the role holds (style_rec_new: id, level, as shorts), none at first.</summary>
        partial void SkinsEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(STYLE_REC))
                role.Tables[STYLE_REC] = new ServerTable { Cols = 2 };
        }

        private static int StyleRow(int id, int kind)
        {
            for (int i = 0; i < Styles.GetLength(0); i++)
            {
                if (Styles[i, 0] == id && Styles[i, 1] == kind)
                    return i;
            }
            return -1;
        }

        private static bool HoldsStyle(ServerRole role, int row)
        {
            return Styles[row, 2] == 1 || role.Tables[STYLE_REC].Rows.Exists(r => r.GetShort(0) == Styles[row, 0]);
        }

        private void OnStyle(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            int kind;
            if (sub == STYLE_USE)
                UseStyle(session, args.GetInt(1), args.GetInt(2));
            else if (StyleBuyKinds.TryGetValue(sub, out kind))
                BuyStyle(session, kind, args.GetInt(1));
            else
                Console.WriteLine("GameServer: style request " + sub + " not served");
        }

        /// <summary>
        /// 315: 1, the kind, the id. A style of that kind the role holds becomes its style of the
        /// kind; others change nothing.
        /// </summary>
        private void UseStyle(GameSession session, int kind, int id)
        {
            int row = StyleRow(id, kind);
            if (row < 0 || !HoldsStyle(session.Role, row))
                return;
            ChangeProp(session, StyleProps[kind], VAR_TYPE.VAR_TYPE_INT, id);
        }

        /// <summary>
        /// 315: the buy of a kind, the id. A style of the kind the role does not hold yet is paid
        /// for in silver and joins its style_rec_new at its level.
        /// </summary>
        private void BuyStyle(GameSession session, int kind, int id)
        {
            int row = StyleRow(id, kind);
            if (row < 0 || HoldsStyle(session.Role, row))
                return;
            if (!PayCapital(session.Role, CAPITAL_SILVER, Styles[row, 3]))
            {
                Console.WriteLine("GameServer: " + session.Role.Name + " lacks the silver for style " + id);
                return;
            }
            VarStore held = VarStore.CreateVarStore();
            held.AddShort((short)id);
            held.AddShort((short)Styles[row, 4]);
            AddRow(session, STYLE_REC, held);
        }
    }
}
