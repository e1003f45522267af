using System;

namespace Zalnodor.DataManager{
	/// <summary>
	/// アセンブリ情報へアクセスするクラス
	/// </summary>
	public class AssemblyInfoAccesser{

		public AssemblyInfoAccesser() {
		}

		/// <summary>
		/// アプリケーション名取得
		/// </summary>
		public static string ProductName{
			get{
				// Passing false leaves inherited attributes out. The array is empty when the
				// assembly carries no product attribute, which the next check turns into an empty
				// string.
				object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute),false);
					   
				if( attrs == null || attrs.Length == 0 ){
					return string.Empty;
				}

				return ((System.Reflection.AssemblyProductAttribute)attrs[0]).Product;
			}
		}

		/// <summary>
		/// バージョン取得
		/// </summary>
		public static string Version{
			get{
				// The version comes from the assembly name rather than from an attribute, so this
				// getter has no empty-string fallback.
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}
		
		/// <summary>
		/// 著作権取得
		/// </summary>
		public static string Copyright{
			get{
				object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute),false);
					   
				if( attrs == null || attrs.Length == 0 ){
					return string.Empty;
				}

				return ((System.Reflection.AssemblyCopyrightAttribute)attrs[0]).Copyright;
			}

		}
		
		/// <summary>
		/// 会社情報取得
		/// </summary>
		public static string CompanyName{
			get{
				object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute),false);
				if( attrs == null || attrs.Length == 0 ){
					return string.Empty;
				}

				return ((System.Reflection.AssemblyCompanyAttribute)attrs[0]).Company;
			}

		}
		
		public static string Language{
			get{
				object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCultureAttribute),false);
				return(null);
			}
		}
	}
}
