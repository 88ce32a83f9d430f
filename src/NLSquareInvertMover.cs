/*
 * Steps through square rings of points around a start point, beginning with the ring at distance
 * size and shrinking by one each lap. Each ring is walked right, down (+y), left, then up,
 * starting from its top-left corner. After the last ring, MoveNext parks the position on the start
 * point and returns false. A step budget of (size+1)^3 can end the walk early through the shared
 * static event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZalviTo
{
  /// <summary>
  /// Walks the square ring by ring from the outermost ring inwards.
  /// When all rings are passed, MoveNext sets the start point (center)
  ///   and returns false.
  /// </summary>
  public class NLSquareInvertMover
  {
    public static event EventHandler OnSquareMoverOverflow = null;
    #region properties

    public int X { get { return _x; } }
    public int Y { get { return _y; } }
    public Point GetNowPoint { get { return new Point(_x, _y); } }

    #endregion properties

    private int md, mp, _x, _y, _xs, _ys;
    private int zy, delk, level, size;
    private bool center;
    private int startx = int.MinValue;
    private int starty = int.MinValue;
    private int zx = 1, smer = 1, err;

    public NLSquareInvertMover() { }

    public NLSquareInvertMover(Point startXY, int sizeSquare)
      : this(startXY.X, startXY.Y, sizeSquare)
    {}

    public NLSquareInvertMover(int startX, int startY, int sizeSquare)
    {
      this.ResetSquareMover(startX, startY, sizeSquare);
    }

    public void Clear(int startX, int startY, int sizeSquare)
    {
      this.ResetSquareMover(startX, startY, sizeSquare);
    }

    public void Clear(Point start, int sizeSquare)
    {
      this.ResetSquareMover(start.X, start.Y, sizeSquare);
    }

    public void ResetSquareMover(int startX, int startY, int sizeSquare)
    {
      // A start of int.MinValue keeps the previous start and size, so the call restarts the same
      // square.
      if (startX != int.MinValue && startY != int.MinValue)
      {
        startx = startX;
        starty = startY;
        size = sizeSquare;
        if (size <= 0) size = 1;
      }
      //maximum iterations (overflow exception)
      err = (int)Math.Pow(size + 1, 3);

      // The step limit above uses the clamped size, e.g. 3 gives 64.
      zx = 1;
      zy = 0;
      delk = 0;
      smer = 1;
      center = false;
      level = size;
      resetLevel();
    }

    private void resetLevel()
    {
      md = level * 2;
      // A ring at distance level has sides of md steps. For example, level 2 gives corner
      // (startx-2, starty-2) and 16 steps per lap.
      mp = level;
      _x = startx - mp;
      _y = starty - mp;
      _xs = _x;
      _ys = _y;
      smer = 1;
      delk = 0;
      zx = 1;
    }

    public bool MoveNext()
    {
      if (startx == int.MinValue) throw new Exception("NLSquareInvertMover.MoveNext: Clear() nebyl pouzit!");
      if (level <= 0 && !center)
      {
        _x = startx;
        _y = starty;
        center = true;
        return false;
      }

      _x += zx;
      _y += zy;
      delk += 1;
      if (delk >= md)
      {
        smer += 1;
        zx = 0; zy = 0;
        if (smer > 5) smer = 1;
        if (smer == 1) zx = 1;
        if (smer == 2) zy = 1;
        if (smer == 3) zx = -1;
        if (smer == 4) zy = -1;
        delk = 0;
      }
      // With start (0,0) and size 1, the calls give (0,-1), (1,-1), (1,0), (1,1), (0,1), (-1,1),
      // (-1,0). Closing at (-1,-1) resets to ring 0 and reports (0,0), and the next call returns
      // false.
      if (_xs == _x && _ys == _y)
      {
        //dalsi vrstva
        level -= 1;
				resetLevel();
      }

      err -= 1;

      //overflow safety
      if(err < 0 && OnSquareMoverOverflow != null)
      {
        // The sender is the stack trace string. Without a handler, passing the budget does not
        // stop the walk.
        OnSquareMoverOverflow(System.Environment.StackTrace, new System.EventArgs());
        return false;
      }


      return true;
    }

  }

} //end namespace
