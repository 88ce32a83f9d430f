using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZalviTo
{
  /// <summary>
  /// Class increases point location in square area.
  ///   Moving square ring by ring around the start point, going
  ///   right, down, left, up in own coordinate system.
  /// MoveNext returns false, when all rings up to the size are passed.
  /// </summary>
  public class NLSquareMover
  {
    /// <summary>
    /// Static, so it is shared by every instance. It is raised with the stack trace text as sender.
    /// The step limit ends the walk only when a handler is attached.
    /// </summary>
    public static event EventHandler OnSquareMoverOverflow = null;

    #region properties

    public int X { get { return _x; } }
    public int Y { get { return _y; } }
    public Point GetNowPoint { get { return new Point(_x, _y); } }

    #endregion properties

    private int md, mp, _x, _y, _xs, _ys;
    private int zy, delk, level, size;
    private bool center;
    /// <summary>
    /// int.MinValue marks a mover that Clear has not set up; MoveNext throws in that state.
    /// </summary>
    private int startx = int.MinValue;
    private int starty = int.MinValue;
    private int zx = 1, smer = 1, err;

    public NLSquareMover() { }

    /// <summary>
    /// Constructor sets the center of the square at point startXY.
    /// </summary>
    /// <param name="startXY">center point</param>
    /// <param name="sizeSquare">count of rings (minimum 1)</param>
    /// <param name="withCenter">start from center</param>
    public NLSquareMover(Point startXY, int sizeSquare, bool withCenter)
      : this(startXY.X, startXY.Y, sizeSquare, withCenter)
    {}

    public NLSquareMover(int startX, int startY, int sizeSquare,
      bool withCenter)
    {
      Clear(startX, startY, sizeSquare, withCenter);
    }

    public void Clear(Point startXY, int sizeSquare, bool withCenter)
    {
      Clear(startXY.X, startXY.Y, sizeSquare, withCenter);
    }

    

    public void Clear(int startX, int startY, int sizeSquare, bool withCenter)
    {
      startx = startX;
      starty = startY;
      size = sizeSquare;
      // Size is clamped to 1; the step limit below is (size+1)^3, e.g. 2 gives 27.
      if (size <= 0) size = 1;
      center = withCenter;
      //maximum iterations (overflow exception)
      err = (int)Math.Pow(size + 1, 3);

      md = 0;
      mp = 0;
      _x = 0;
			_y = 0;
      _xs = 0;
			_ys = 0;
      zx = 1;
      zy = 0;
      delk = 0;
      smer = 1;
      level = 0;
      resetLevel();

      // With center, X and Y hold the start point until the first MoveNext, which then jumps to
      // the first ring's corner.
      if (center) { _x = startx; _y = starty; }
    }

    private void resetLevel()
    {
      // Ring level L is the square of half-width L+1 around the start. It has 2L+2 steps per side
      // and 8(L+1) cells, and it starts and ends at its top-left corner. Example: size 2 walks
      // rings of half-width 1 and 2, giving 8 + 16 cells.
      md = 3 + level * 2 - 1;
      mp = level + 1;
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
      if (startx == int.MinValue) throw new Exception("NLSquareMover.MoveNext: Clear() nebyl pouzit!");
      //first point by center
      if (center)
      {
        _x = startx - mp;
        _y = starty - mp;
        center = false;
        return true;
      }

      _x += zx;
      _y += zy;
      delk += 1;
      if (delk >= md)
      {
        smer += 1;
        zx = 0; zy = 0;
        // Direction 5 clears both steps. resetLevel restores zx only, so zy must already be 0 when
        // the ring closes.
        if (smer > 5) smer = 1;
        if (smer == 1) zx = 1;
        if (smer == 2) zy = 1;
        if (smer == 3) zx = -1;
        if (smer == 4) zy = -1;
        delk = 0;
      }
      // Back at the ring's corner: move out one ring, or stop after size rings.
      if (_xs == _x && _ys == _y)
      {
        //dalsi vrstva
        level += 1;
        if (level >= size) return false;
				resetLevel();
      }

      err -= 1;

      if(err < 0 && OnSquareMoverOverflow != null)
      {
        OnSquareMoverOverflow(System.Environment.StackTrace, new System.EventArgs());
        return false;
      }


      return true;
    }

  }

} //end namespace
