/*
 * Finds rows that repeat the values of a fixed set of columns by walking a nested Hashtable tree
 * with one level per column. For each row the caller calls StartRow, then ProcessColumn for every
 * column in the same order as for all other rows, then EndRow. EndRow reports whether the row's
 * key was new. Repeats are grouped in Doubles under the first row that had that key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SharedInterfaces.Realization
{
	public class DoublesHelper
	{
		private readonly Hashtable _tree = new Hashtable();
		private readonly Dictionary<DataRow, List<DataRow>> _doubles = new Dictionary<DataRow, List<DataRow>>();
		private readonly Dictionary<DataColumn, bool> _uniqueCols;
		private readonly int _levels;
		private Hashtable _currentLevelTree;
		private int _currentLevel;
		private DataRow _currentRow;
		private bool _isDuplicate;

		public DoublesHelper(Dictionary<DataColumn, bool> uniqueCols)
		{
			_uniqueCols = uniqueCols;
			_levels = uniqueCols.Count;
		}

		public Dictionary<DataRow, List<DataRow>> Doubles
		{
			get
			{
				return _doubles;
			}
		}

		public void StartRow(DataRow row)
		{
			_currentLevelTree = _tree;
			_currentLevel = 0;
			_currentRow = row;
			_isDuplicate = false;
		}

		public void ProcessColumn(DataColumn column)
		{
			// Columns flagged true in the constructor's dictionary reject DBNull; the others store
			// it under a "DBNull" key.
			if (_currentRow[column] == DBNull.Value && _uniqueCols[column])
			{
				throw new InvalidOperationException();
			}

			object value = _currentRow[column] != DBNull.Value ? _currentRow[column] : "DBNull";
			// At the last column the level maps each value to the first row that reached it, not
			// to a subtree.
			if (_currentLevel == _levels - 1)
			{
				if (!_currentLevelTree.Contains(value))
				{
					_currentLevelTree.Add(value, _currentRow);
				}
				else
				{
					_isDuplicate = true;
					DataRow orig = (DataRow)_currentLevelTree[value];
					List<DataRow> lst;
					if (!Doubles.TryGetValue(orig, out lst))
					{
						// A new group starts with the original row, so if rows A, B and C share a
						// key, Doubles[A] holds A, B, C.
						lst = new List<DataRow>(new DataRow[] { orig });
						Doubles.Add(orig, lst);
					}
					lst.Add(_currentRow);
				}
			}
			else
			{
				if (!_currentLevelTree.Contains(value))
				{
					_currentLevelTree.Add(value, new Hashtable());
				}
				_currentLevel++;
				_currentLevelTree = (Hashtable)_currentLevelTree[value];
			}
		}

		public bool EndRow()
		{
			// Throws if fewer columns were processed than the constructor's dictionary holds.
			if (_currentLevel != _levels - 1)
			{
				throw new InvalidOperationException();
			}
			return !_isDuplicate;
		}
	}
}
