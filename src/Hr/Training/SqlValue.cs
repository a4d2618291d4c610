using System;

namespace Hr.Training
{
	/// <summary>
	/// 将字符串值转为带引号的 SQL 文本
	/// </summary>
	internal static class SqlValue
	{
		/// <summary>
		/// Null gives ''; ab'c gives 'ab''c'.
		/// </summary>
		public static string Quote(string value)
		{
			if(value==null)
				return "''";
			return "'"+value.Replace("'","''")+"'";
		}
	}
}
