/*
 * Keeps a queue of callbacks for each map and runs them as an order action. Each Execute call does
 * one of two things: if the current map has queued callbacks, it removes the oldest and runs it;
 * if not, it starts travel to another map that has some. AddTask fills the queue, and all callers
 * share it through the lazily created Instance.
 */
using System;
using System.Collections.Generic;
using QuabeRex;

public class CrossMapTaskManager : IOrderAction
{
	private static CrossMapTaskManager _instance;

	private Dictionary<MapType, List<Func<bool>>> _tasks;

	private CrossMapTaskManager()
	{
		_tasks = new Dictionary<MapType, List<Func<bool>>>();
	}

	public static CrossMapTaskManager Instance
	{
		get
		{
			if (_instance == null) { _instance = new CrossMapTaskManager(); }
			return _instance;
		}
	}

	public void AddTask(MapType map, Func<bool> task)
	{
		List<Func<bool>> tasks = null;
		if (!_tasks.TryGetValue(map, out tasks))
		{
			tasks = new List<Func<bool>>();
			_tasks.Add(map, tasks);
		}
		tasks.Add(task);
	}

	public IOrderActionType CurrOrderActionType()
	{
		return IOrderActionType.CrossMapTask;
	}

	public bool Execute()
	{
		if (_tasks.Count > 0)
		{
			MapType currMap = Singleton<GameManager>.Instance.User.CurrentMap;

			List<Func<bool>> tasks = null;
			if (!_tasks.TryGetValue(currMap, out tasks))
			{
				// The current map has no work, so travel goes to the first key the dictionary
				// enumerates. Dictionary does not guarantee this order.
				Dictionary<MapType, List<Func<bool>>>.Enumerator iter = _tasks.GetEnumerator();
				iter.MoveNext();
				MapType targetMap = iter.Current.Key;
				HopEnvController.Current.GotoMapWithLoadingAnim(null, targetMap);
				return true;
			}

			Func<bool> task = tasks[0];
			tasks.RemoveAt(0);
			if (tasks.Count == 0)
			{
				// Empty lists are dropped, so every key always has at least one task. Without
				// this, tasks[0] would throw on the next visit.
				_tasks.Remove(currMap);
			}

			// The task's own result becomes the result of Execute.
			return task();
		}

		return false;
	}
}
