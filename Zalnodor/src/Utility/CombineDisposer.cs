/*
 * Collects IDisposable objects in a list and disposes them together in reverse of the order they
 * were added. Add skips null and returns the instance for chaining, and Dispose empties the list
 * afterwards.
 */
using System;
using System.Collections.Generic;
namespace Zalnodor.Utility
{
	/// <summary>
	/// 複数の IDisposable を集約して、同時に処理するクラス
	/// </summary>
	public class CombineDisposer : List<IDisposable> , IDisposable
	{
		public CombineDisposer()
		{
		}

		public CombineDisposer( IDisposable disposer, params IDisposable[] disposers )
		{
			Add( disposer );

			foreach( IDisposable emem in disposers )
			{
				Add( emem );
			}
		}

		public CombineDisposer(IEnumerable<IDisposable> disposers)
		{
			foreach( IDisposable emem in disposers )
			{
				Add( emem );
			}
		}

		#region IDisposable メンバ
		/// <summary>
		/// Works on a reversed copy; if an item throws, the loop stops and Clear is skipped,
		/// leaving every item in the list.
		/// </summary>
		public void Dispose()
		{
			List<IDisposable> allList = new List<IDisposable>( this );
			allList.Reverse(); // 逆順

			foreach ( IDisposable item in allList )
			{
				item.Dispose();
			}
			
			Clear();
		}
		#endregion IDisposable メンバ

		public CombineDisposer Add( IDisposable disposer )
		{
			if( disposer != null )
				base.Add( disposer );
			return this;
		}
	}
}
