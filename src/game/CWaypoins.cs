using System.Collections.Generic;
using UnityEngine;

namespace game
{
/// перечисление всех точек с ссылками на соседние точки , проверка перегрузки
public class Point
{
	public List<Point> childs;
	public Vector3 position;
	public int point_number;
	/// <summary>
	/// Both search fields are scratch data that every readWay or MarkAllReachablePointFrom call
	/// overwrites.
	/// </summary>
	public int search_type; //шаг обхода графа от старта.  -1 - не достигается, 0 - старт, ...
	public Point search_parent; //от какой точки мы сюда пришли
	bool danger;
	bool super_danger;

	public Point()
	{
		position= new Vector3(0,0,0);
		point_number = 0;
			danger = false;
		super_danger = false;
		this.search_type = 0;
		this.search_parent = null;
		childs= new List<Point>();
	}
	public Point(Vector3 pos, int number)
	{
		position= pos;
		point_number=number;
		danger = false;
		super_danger = false;
		this.search_type = 0;
		this.search_parent = null;
		childs = new List<Point>();
	}

	// или конечная точка или путь
	public bool isListNode()
	{
		// A point with zero or one neighbour counts as an end point.
		if (childs.Count > 1)
			return false;
		return true;
	}


	//опастность либо слепая
	public bool isDanger()
	{
		return danger | super_danger;
	}

	//можно сделать обычно
	public void setDanger(bool b)
	{
		// While super_danger is set, plain danger can't be cleared.
		danger = b | super_danger;
	}
	// или всегда или никак не
	public void setSuperDanger(bool b)
	{
		super_danger = b;
		danger = b;
	}


};


// путевые точки
public class CWaypoins : MonoBehaviour
{
	public static CWaypoins Instance { get; private set; }

	public CWaypoins()
	{
	}

	private List<List<int>> readAllWays(int from, int to)
	{
		List<List<int>> result = new List<List<int>>();

		return result;
	}

	// разделяет на 2 отрезка ребро, добавляя точку не на существующем пути
	public Point SplitEdges(Point a, Point b, Vector3 newPointPlace)
	{
		//проверить, что отрезок состоит именно из эти двух вершин
		int list_index = a.childs.FindIndex(x=>x==b);
		// If b isn't a neighbour of a, nothing changes and a is returned.
		if (list_index < 0 )
		{
			return a;
		}
		//удалить ссылки на ребро
		a.childs.RemoveAt(list_index);
		b.childs.Remove(a);
		//создать промежуточную ссылку
		Point newPoint= this.AddLeaf(a, newPointPlace);
		newPoint.childs.Add(b);
		b.childs.Add(newPoint);

		return newPoint;
	}

	public Point AddLeaf(Point a, Vector3 newPointPlace)
	{
		// point_number always equals the point's index in points, and getPoint and the searches
		// rely on that.
		Point newPoint = new Point(newPointPlace, points.Count);
		points.Add(newPoint);
		newPoint.childs.Add(a);
		a.childs.Add(newPoint);
		return newPoint;
	}


	// обход в ширину от одной точки к другой с пометкой пути
	private bool readWay(int from, int to, bool first)
	{
		//проверка - существует ли такие точки в графе
		if (from >= points.Count || to >= points.Count)return false;

		//обычный путь
		int step = 0;
		int search;
		bool connect = false;
		List<Point> now_points = new List<Point>();
		List<Point> next_points = new List<Point>();

		//обнулить все шаги
		foreach (Point p in points)
		{
			p.search_type = -1;
			p.search_parent = null;
		}

		//список текущих точек
		now_points.Add(points[from]);

		next_points.Clear();
		//продолжать цикл пока путь не найден
		while (!connect)
		{	//для каждой теккущей точки
			//перебирам её прямых соседей
			for (int i = 0; i < now_points.Count && !connect; i++)
				for (int j = 0; j < now_points[i].childs.Count && !connect; j++)
				{
					//если это конечная точка
					if (now_points[i].childs[j] == points[to])
						connect = true;
					else if (now_points[i].childs[j].isDanger() && !first)// опасная ли точка
						continue;

					//если не посещённую точку то отметить, что мы попали к ней с прошлой
					search = now_points[i].childs[j].search_type;
					// When the target is hit, its parent is overwritten even if it was visited
					// before.
					if (search == -1 || connect)
					{
						now_points[i].childs[j].search_parent = now_points[i];
						now_points[i].childs[j].search_type = step + 1;
					//и добавить в следующий слой
						next_points.Add(now_points[i].childs[j]);
					}
				}
			//если упёрлись в тупик - путь не найден
			if (next_points.Count == 0)
			{
				return false;
			}
			//сменить местами слои
			List<Point > midVar = now_points;
			now_points = next_points;
			next_points = midVar;
			next_points.Clear();

			step++;
		}
		return true;
	}

	//Узнать, как дойти до точки
	public List<int> getPath(Vector3 StartOffset, int to)
	{
		int from = getNearPoint(StartOffset);
		List<int> result = getPath(from, to);

		//если путь от точки которую нашли до конечного отсуствует (пусть =2 или непуст)
		// или дальше мы и так нигде не дёрнемся, то не модифицируем
		if(result.Count < 2)return result;
		
		//путь до ближайшей точки и евёщё одна
		Vector2 MoveDirection = getPoint(result[0]).position - 	getPoint(result[1]).position;
		// For example, with points[result[0]] at (0,0), points[result[1]] at (4,0) and StartOffset
		// at (1,0), the offset lies on that segment. The first point is then dropped, so the walk
		// goes straight to (4,0).
		float v = Mathf.Sign(MoveDirection.x);

		//Если Стартовое смещение не на прямой с (0 маршрут) и (1 маршрут) или находится вне их за отрезка 1 маршрута то 0 маршрут бесполезен
		Vector2 OffsetDirection = StartOffset - getPoint(result[1]).position;
		// Collinearity is tested with a cross product within 1e-5. The range test uses x only.
		if(Mathf.Abs(OffsetDirection.x * MoveDirection.y - OffsetDirection.y * MoveDirection.x) < 0.00001 && 
			OffsetDirection.x * v >= 0 && OffsetDirection.x * v <= Mathf.Abs(MoveDirection.x))
			result.RemoveAt(0);

		return result;
	}

	public List<int> getPath(int from, int to)
	{
		//если первый путь не найден
		//убрать опасные путевые точки из алгоритма
		bool firstPassWas = false;
		List<int> result = new List<int>();
		// The search runs from `to`, so following search_parent from `from` lists the points in
		// walking order. This first pass ignores danger.
		readWay(to, from, true);
		result.Add(from);
		// When from equals to, the path is that single point. An unreachable target gives an empty
		// list.
		if (from == to)
			return result;

		Point c = points[from].search_parent;
		while (c != points[to])
		{
			if (c == null) 
			{
				return new List<int>();
			}
			if (c.isDanger())
				firstPassWas = true;

			result.Add(c.point_number);
			c = c.search_parent;
		}
		result.Add(c.point_number);

		//если нет занятых точек
		if (!firstPassWas)
			return result;



		// путь занят
		// попробовать открыть его
		bool connect = readWay(to, from, false);
		
		//путь не открывается совсесм
		if (!connect)
			return result;
			
		//если же открывается, то всёже зайдём
		result.Clear();
		result.Add(points[from].point_number);
		c = points[from].search_parent;

		while (c != points[to])
		{
			if (c == null)
			{
				return new List<int>();
			}
			result.Add(c.point_number);
			c = c.search_parent;
		}
		result.Add(c.point_number);

		return result;
	}

	// проверка есть ли блокировки в пути
	public int isRoadDangerIndex(List<int> road)
    {
		// Both endpoints are skipped. The result is an index into road, or -1.
		for (int i = 1; i < road.Count - 1; i++)
		{
			if (points[road[i]].isDanger())
				return i;
		}
		return -1;
	}

	public int isRoadDanger(int from, int to)
	{
		List<int> road = getPath(from, to);
		int firstDangerIndex = isRoadDangerIndex(road);
		if (firstDangerIndex < 0)
		{
			return firstDangerIndex;
		}
		// This returns the waypoint number, not its index in road. An empty path gives -1.
		return road[firstDangerIndex];
	}

	// найти ближайшую путевую точку
	public int getNearPoint(Vector3 vec)
	{
		if (points.Count == 0)
			return -1;
		int mindex = -1;
		float min = float.MaxValue;
		for (int i = 0; i < points.Count; ++i)
		{
			float d;
			// Only x and y are compared. On a tie the lower index is kept, and the result is -1
			// when there are no points.
			d = ((Vector2)(points[i].position - vec)).SqrMagnitude();
			if (min > d)
			{
				mindex = i;
				min = d;
			}
		}
		return mindex;
	}

	public Point getPoint(int ind)
	{
		if (ind < 0 || ind >= points.Count)
			return null;
		return points[ind];
	}

	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		points.Clear();
		Instance = this;
		{// Extract waypoints
			Graf g = gameObject.GetComponent<Graf>();
			// Without a Graf, points stays empty and every lookup fails.
			if (!g) return;
 
			for ( int i = 0; i < g.points.Count; i++) {
				Point p= new Point (g.points[i],i);
				points.Add (p);
			}

			for( int i = 0; i < g.edges.Count; i++) {
				int start = g.edges[i].start;
				int end = g.edges[i].end;
				// Edges are added in both directions, so the graph is undirected.
				points[start].childs.Add(points[end]);
				points[end].childs.Add(points[start]);
			}
		}
	}
 
	public List<Point> points = new List<Point>();

	internal bool IsLeaf(int place_pos)
	{
		if (place_pos < 0 || place_pos >= points.Count)
			return false;
		return points[place_pos].childs.Count <= 1;
	}

	// отметить целочисленные точки которые достижимы от старта минимальным путём
	// недостижимые точки отмечаются -1
	// самая ближняя отмечается нулём
	// и для всех дальних их можно найти идя по наименьшим ближайшем слоём
	public void MarkAllReachablePointFrom(int startPoint)
	{
		// в список всех точек которые ещё не рассмотрены 
		List<Point> nowShow = new List<Point>(points.Count );
		foreach (Point item in points)
		{
			item.search_type = int.MaxValue;
		}
		Point theStart = points[startPoint];
		theStart.search_type = 0;
		foreach (Point firstVariant in theStart.childs)
		{
			// The start's neighbours get level 1 even when they are dangerous. A dangerous point
			// gets a level but is never expanded.
			firstVariant.search_type = 1;
			// все точки 1 уровня добыты из старта
			nowShow.Add(firstVariant);
		}

		while (nowShow.Count > 0)
		{
			// раскрутить один варинат
			Point curentPoint = nowShow[0];
			// из списка выключить
			nowShow.RemoveAt(0);

			// если это непроходимая то не идти дальше
			if (curentPoint.isDanger())
				continue;

			// выбрать следующий уровень
			// с новыми листьями не будем делать то же самое и переберём их потом
			foreach (Point nextVarriant in curentPoint.childs)
			{
				// если нового пути не достигли, то просто сохраним старый И не будем рассматривать эти точки
				if(nextVarriant.search_type <= curentPoint.search_type + 1)
					continue;
				// а если достигли то этот путь самый короткий из зарегистрированных
				nextVarriant.search_type = curentPoint.search_type + 1;
				// а так же, передуем его
				nowShow.Add(nextVarriant);
			}

		}

		// обнулим все точки, которые не достигли минимумом маршрута 
		foreach (Point item in points)
		{
			if(item.search_type == int.MaxValue)
				item.search_type = -1;
		}

	}

	// найти свободную и незанятую ни чьим маршрутом точку
	public int getRandomFreePoint()
	{
		// взять сразу все точки
		List<Point> CopyOfPoints = new List<Point>(points);

		while(CopyOfPoints.Count > 0)
		{
			// Points are drawn without replacement, so each one is tried at most once.
			int randVariant = Random.Range(0, CopyOfPoints.Count);
			Point currentPoint = CopyOfPoints[randVariant];
			if(!currentPoint.isDanger())
				return currentPoint.point_number;
			CopyOfPoints.Remove(currentPoint);

		}
		// 0 is returned both when every point is dangerous and when there are no points. It is
		// also a valid point number.
		return 0;
	}
}
}
