/*
 * Holds statistics for one media fragment and turns them into a Lua table for script callbacks.
 * Both constructors leave every field at its default, so callers fill the public fields before
 * calling toLuaTable.
 */
using System;
using MKCommon;
using org.luaj.vm;
namespace com.prirovel.client.sys.media
{
    public	class MediaStatisticsData
    {
        public String Name;
        public String Url;
        public int Number;

        //Data For lua callback
        public Single[] Buf_BufSz;
        public Single Buf_Min, Buf_Safe, Buf_Ths;
        public String[] Var_Name;
        public uint[] Var_Rate;
        public String Var_Cur;
        public uint Rate_Rate;
        public Single Rate_Mean, Rate_Maxallowed;
        public uint Rate_Bytes;

        public MediaStatisticsData()
        {
            return;
        }

        public MediaStatisticsData(MK_SampleEvt_FragEnd frag, String url)
        {
            return;
        }

        /// <summary>
        /// Builds a nested table with Name, Url, Number, Buf, Var and Rate. Var_Name and Var_Rate
        /// must each hold at least one element, because element 0 is read without a check. Only
        /// that first variant is written, under key 0 of Variants. Buf is added as an empty table.
        /// </summary>
        public LTable toLuaTable()
        {
            LTable Table = new LTable();
            Table.put("Name", new LString(Name));
            Table.put("Url", new LString(Url));
            Table.put("Number", LInteger.valueOf(Number));

            LTable Buf = new LTable();
            Table.put("Buf", Buf);

            LTable Var = new LTable();
            LTable vVars = new LTable();

            vVars.put(0, LTable.fromNativePackedArray(0, "Name", Var_Name[0], "Rate", Var_Rate[0]));

            Var.put("Variants", vVars);
            Var.put("Cur", new LString(Var_Cur));
            Table.put("Var", Var);

            LTable Rate = new LTable();
            Rate.put("Bytes", LInteger.valueOf(Rate_Bytes));
            Rate.put("Rate", LInteger.valueOf(Rate_Rate));
            Table.put("Rate", Rate);

            return Table;
        }
    }
}
