/*
 * Tracks COM objects in a stack of scopes and releases them with Marshal.ReleaseComObject when a
 * scope closes. The constructor opens a base scope, Push opens a nested one, and Dispose closes
 * all scopes that remain, innermost first. Add registers an object in the top scope. When a scope
 * closes, any object still registered in an outer scope is left for that scope to release. Only
 * objects implementing IUnknown are tracked; anything else is returned unchanged.
 */
namespace Zalnodor.Utility.Com
{
	using System;
	using Zalnodor.Utility;
	using DictionaryDisposer = System.Collections.Generic.Dictionary<IUnknown, System.String>;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM オブジェクトの自動解放ツール
	/// </summary>
	public class ComDisposer : IDisposable
	{
		/// <summary>
		/// ネストに対応するスタック
		/// </summary>
		private Stack<DictionaryDisposer> _Stack = new Stack<DictionaryDisposer>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ComDisposer()
		{
			// The base scope makes sure Add always has a top dictionary, even when Push is never
			// called.
			_Stack.Push(new DictionaryDisposer());
		}

		/// <summary>
		/// Stackの全階層を解放してインスタンスを解放します。
		/// </summary>
		public void Dispose()
		{
			while (0 < _Stack.Count)
			{
				removeLast();
			}
		}

		/// <summary>
		/// ネスト階層を一個作成する
		/// </summary>
		/// <returns>ネスト階層を解放するデリゲート</returns>
		public IDisposable Push()
		{
			_Stack.Push(new DictionaryDisposer());
			// removeLast always pops whatever scope is on top, so nested scopes must be closed in
			// reverse order of Push.
			return new InstantDisposer(removeLast);
		}

		/// <summary>
		/// 現在のネストレベルからデータを解放する
		/// </summary>
		private void removeLast()
		{
			// The scope is popped first so that the search below sees only the outer scopes.
			DictionaryDisposer currentDictionary = _Stack.Pop();

			List<IUnknown> keyList = new List<IUnknown>(currentDictionary.Keys);
			bool existsSubLevel;
			foreach (IUnknown key in keyList)
			{
				existsSubLevel = false;
				// An object still held by an outer scope is skipped here and released when that
				// scope closes.
				foreach (DictionaryDisposer subDictionary in _Stack)
				{
					if (subDictionary.ContainsKey(key))
					{
						existsSubLevel = true;
						break;
					}
				}
				if (!existsSubLevel)
				{
					Marshal.ReleaseComObject(key);
				}
			}
			currentDictionary.Clear();
			currentDictionary = null;
		}

		/// <summary>
		/// IUnknownを継承したオブジェクトを登録する
		/// </summary>
		/// <typeparam name="Type">インスタンスの型</typeparam>
		/// <param name="o">登録したいオブジェクト</param>
		/// <returns>オブジェクト</returns>
		public Type Add<Type>(Type o) { return Add(o, string.Empty); }

		/// <summary>
		/// IUnknownを継承したオブジェクトを登録する
		/// </summary>
		/// <typeparam name="Type">インスタンスの型</typeparam>
		/// <param name="o">登録したいオブジェクト</param>
		/// <param name="name">登録名</param>
		/// <returns>オブジェクト</returns>
		public Type Add<Type>(Type o, string name)
		{
			// This overload checks every open scope and registers the object only if no scope
			// holds it yet. This also keeps the dictionary's Add from throwing on a duplicate key.
			IUnknown unknown = o as IUnknown;
			if (null != unknown)
			{
				bool existsSubLevel = false;
				foreach (DictionaryDisposer subDictionary in _Stack)
				{
					if (subDictionary.ContainsKey(unknown))
					{
						existsSubLevel = true;
						break;
					}
				}
				if (!existsSubLevel)
				{
					DictionaryDisposer currentDictionary = _Stack.Peek();
					currentDictionary.Add(unknown, name);
				}
			}
			return o;
		}

		/// <summary>
		/// インスタンスを登録する
		/// </summary>
		/// <typeparam name="Type">インスタンスの型</typeparam>
		/// <param name="o">登録したいオブジェクト</param>
		/// <returns>オブジェクト</returns>
		public Type Add<Type>(object o) { return Add<Type>(o, string.Empty); }

		/// <summary>
		/// インスタンスを登録する
		/// </summary>
		/// <typeparam name="Type">インスタンスの型</typeparam>
		/// <param name="o">登録したいオブジェクト</param>
		/// <param name="name">登録名</param>
		/// <returns>オブジェクト</returns>
		public Type Add<Type>(object o, string name)
		{
			// This overload checks only the top scope, so an object already held by an outer scope
			// can be added here too; when this scope closes, that object is left for the outer
			// scope to release.
			IUnknown unknown = o as IUnknown;
			if (null != unknown)
			{
				DictionaryDisposer currentDictionary = _Stack.Peek();
				if (!currentDictionary.ContainsKey(unknown))
				{
					currentDictionary.Add(unknown, name);
				}
			}
			return (Type)o;
		}
	}
}
