/*
 * Parses a compact module string into records: UtilModuleList splits the string on 'A', passes
 * each piece to UtilModuleData.Init, and keeps only pieces that yield a module ID, for lookup by
 * index or ID. MyValues holds one static form reference.
 */
using System;
using System.Windows.Forms;

namespace MyUtilSpace
{
	public class UtilModuleData
	{
		public int m_nLicense = 0;
		public int m_nModuleID = -1;
		public int m_nInstance = 0;
		public int m_nV1 = 0;
		public int m_nV2 = 0;

		public UtilModuleData() { }
		public UtilModuleData(string str) { Init(str); }

		public bool IsValid() { return (m_nModuleID>=0); }

		/// <summary>
		/// Leading digits give the module ID; after that, the tags V, N and T each take the digits
		/// that follow them, and any other character is skipped. Example: "12V3.4N5T2" gives ID 12,
		/// V1 3, V2 4, license 5, instance 2.
		/// </summary>
		public bool Init(string str)
		{
			int i=0; int n=str.Length;
			int j=0;

			while(i<n)
				if(str[i]>='0' && str[i]<='9') i++;
				else break;
			// With no leading digit the ID stays -1, so IsValid is false.
			if(i-j<=0) return false;
			m_nModuleID = Util1.ConvertToInt32( str.Substring(j,i-j) );
			j = i+1;

			while(i<n)
			{
				if(str[i]=='V')
				{
					i++; j=i;
					while(i<n)
						if(str[i]>='0' && str[i]<='9') i++;
						else break;

					if(i-j>0)
						m_nV1 = Util1.ConvertToInt32( str.Substring(j, i-j) );

					if(i<n && str[i]=='.')
					{
						i++; j=i;
						while(i<n)
							if(str[i]>='0' && str[i]<='9') i++;
							else break;

						if(i-j>0)
							m_nV2 = Util1.ConvertToInt32( str.Substring(j, i-j) );
					}
				}
				else if(str[i]=='N')
				{
					i++; j=i;
					while(i<n)
						if(str[i]>='0' && str[i]<='9') i++;
						else break;

					if(i-j>0)
						m_nLicense = Util1.ConvertToInt32( str.Substring(j, i-j) );
				}
				else if(str[i]=='T')
				{
					i++; j=i;
					while(i<n)
						if(str[i]>='0' && str[i]<='9') i++;
						else break;

					if(i-j>0)
						m_nInstance = Util1.ConvertToInt32( str.Substring(j, i-j) );
				}
				else
					i++;
			}

			return true;
		}
	}

	public class UtilModuleList
	{
		public System.Collections.ArrayList m_arrModules = new System.Collections.ArrayList();

		public UtilModuleList() { }
		public UtilModuleList(string strModules) { Init(strModules); }
		private bool Init(string strModules)
		{
			m_arrModules.Clear();

			// An empty string gives one empty piece, which is dropped as invalid, leaving Count at
			// 0.
			string []arrstr = strModules.Split('A');
			int i,n;
			n = arrstr.Length;
			for(i=0; i<n; i++)
			{
				UtilModuleData data = new UtilModuleData(arrstr[i]);
				if(data.IsValid())  m_arrModules.Add(data);
			}

			return true;
		}

		public int Count { get { return m_arrModules.Count; } }
		public UtilModuleData GetAt(int nIndex)
		{
			return (UtilModuleData)m_arrModules[nIndex];
		}
		/// <summary>
		/// Linear scan: with duplicate IDs the first match wins, and -1 means the ID is absent.
		/// </summary>
		public int FindI(int nModuleID)
		{
			int i,n;
			n = m_arrModules.Count;
			for(i=0; i<n; i++)
				if( ((UtilModuleData)m_arrModules[i]).m_nModuleID == nModuleID )
					return i;
			return -1;
		}
		public UtilModuleData Find(int nModuleID)
		{
			int nIndex = FindI(nModuleID);
			if(nIndex<0) return null;
			return (UtilModuleData)m_arrModules[nIndex];
		}
	}

	public class MyValues
	{
		public static Form m_formParent = null;
	}
}
