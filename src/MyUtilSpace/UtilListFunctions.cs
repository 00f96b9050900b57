using System;
using System.Collections;

namespace MyUtilSpace
{
    public partial class UtilListFunctions
    {
        // Rows whose column nKeyCol is equal by cmp become one row: the first keeps its cells,
        // and a later row's non-empty cell that differs is added after a comma.
        public static void MergeRows(ref ArrayList objArrArr, int nKeyCol, IComparer cmp)
        {
            for (int nRow1 = 0; nRow1 < objArrArr.Count; ++nRow1)
            {
                object[] arr1 = (object[])objArrArr[nRow1];
                for (int nRow2 = objArrArr.Count - 1; nRow2 > nRow1; --nRow2)
                {
                    object[] arr2 = (object[])objArrArr[nRow2];
                    if (cmp.Compare(arr1[nKeyCol], arr2[nKeyCol]) != 0)
                        continue;
                    for (int nCol = 0; nCol < arr1.Length && nCol < arr2.Length; ++nCol)
                    {
                        string str1 = Util1.ConvertToString(arr1[nCol]);
                        string str2 = Util1.ConvertToString(arr2[nCol]);
                        if (str2.Length == 0 || str2 == str1)
                            continue;
                        arr1[nCol] = str1.Length == 0 ? str2 : str1 + "," + str2;
                    }
                    objArrArr.RemoveAt(nRow2);
                }
            }
        }
    }
}
