/*
 * Holds a lookup table of printer code-page numbers and the labels shown for them.
 */
using System.Collections.Generic;

namespace TicketPrinterTool
{
    /// <summary>
    /// codePageDic maps each code-page number to a display label that starts with the same number
    /// and a colon, so a label both names the page and shows its number. Keys are not contiguous:
    /// 11 to 15, 26, 34 to 49 and 90 to 254 are absent. A number taken from input should therefore
    /// be checked with ContainsKey or TryGetValue, since the indexer throws KeyNotFoundException on
    /// a missing key. Several labels name the same page, for example 0, 50 and 52 all say PC437.
    /// Even so, every label is unique because of its numeric prefix, so a label maps back to
    /// exactly one key.
    /// </summary>
    static class PrinterConst
    {
        /// <summary>
        /// 打印机编码页选择配置表
        /// </summary>
        public static Dictionary<int, string> codePageDic = new Dictionary<int, string>
        {
            {0,"0:PC437(Europe)"},
            {1,"1:(Katakana)"},
            {2,"2:PC850(Multilingual)"},
            {3,"3:PC860(Portugal)"},
            {4,"4:PC863(Canadian)"},
            {5,"5:PC865(Nordic)"},
            {6,"6:(West Europe)"},
            {7,"7:(Greek)"},
            {8,"8:(Hebrew)"},
            {9,"9:(East Europe)"},
            {10,"10:(lran)"},
            {16,"16:(WPC1252)"},
            {17,"17:PC866(Cyrillic#2)"},
            {18,"18:PC852(Latin2)"},
            {19,"19:(PC858)"},
            {20,"20:(Iranll)"},
            {21,"21:(Latvian)"},
            {22,"22:(Arabic)"},
            {23,"23:(PT1511251)"},
            {24,"24:(PC747)"},
            {25,"25:(WPC1257)"},
            {27,"27:(Vietnam)"},
            {28,"28:(PC864)"},
            {29,"29:(PC1001)"},
            {30,"30:(Uigur)"},
            {31,"31:(Hebrew)"},
            {32,"32:WPC1255(Israel)"},
            {33,"33:WPC1256"},
            {50,"50:PC437(Std.Europe)"},
            {51,"51:(Katakana)"},
            {52,"52:PC437(Std.Europe)"},
            {53,"53:PC858(Mult)"},
            {54,"54:PC852(Latin-2)"},
            {55,"55:PC860(Portugu)"},
            {56,"56:PC861(Icelandic)"},
            {57,"57:PC863(Canadian)"},
            {58,"58:PC865(Nordic)"},
            {59,"59:PC866(Russian)"},
            {60,"60:PC855(Bulgarian)"},
            {61,"61:PC857(Turkey)"},
            {62,"62:PC862(Hebrew)"},
            {63,"63:PC864(Arabic)"},
            {64,"64:PC737(Greek)"},
            {65,"65:PC851(Greek)"},
            {66,"66:PC869(Greek)"},
            {67,"67:PC928(Greek)"},
            {68,"68:PC772(Lithuanian)"},
            {69,"69:PC774(Lithuan)"},
            {70,"70:PC874(Thai)"},
            {71,"71:WPC1252(Latin1)"},
            {72,"72:WPC1252(Latin-2)"},
            {73,"73:WPC1251(Cryil)"},
            {74,"74:PC3840(IBM-Russian)"},
            {75,"75:PC3841(Gost)"},
            {76,"76:PC3843(Polish)"},
            {77,"77:PC3844(CS2)"},
            {78,"78:PC3845(Hungarian)"},
            {79,"79:PC3846(Turkish)"},
            {80,"80:PC3847(Brazil-ABNT)"},
            {81,"81:PC3848(Barzil)"},
            {82,"82:PC1001(Arabic)"},
            {83,"83:PC2001(Lithuan)"},
            {84,"84:PC3001(Eatonian-1)"},
            {85,"85:PC3002(Eston-2)"},
            {86,"86:PC3011(Latvian-1)"},
            {87,"87:PC3012(Latv-2)"},
            {88,"88:PC3021(Bulgarian)"},
            {89,"89:PC3041(Maltese)"},
            {255,"255:(Thai)"}
          };
    }
}
