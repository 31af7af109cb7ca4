/*
 * Adds Action delegates with five, six and seven parameters and a five-parameter Func to the
 * System namespace.
 */
using System;


namespace System
{
  public delegate void Action<T0,T1,T2,T3,T4> (T0 P0 ,T1 P1 ,T2 P2 ,T3 P3 ,T4 P4);
  public delegate void Action<T0,T1,T2,T3,T4,T5> (T0 P0 ,T1 P1 ,T2 P2 ,T3 P3 ,T4 P4 ,T5 P5);
  public delegate void Action<T0,T1,T2,T3,T4,T5,T6> (T0 P0 ,T1 P1 ,T2 P2 ,T3 P3 ,T4 P4 ,T5 P5 ,T6 P6);

  public delegate TReturn Func<T0, T1, T2, T3, T4, TReturn>( T0 _0, T1 _1, T2 _2, T3 _3, T4 _4);
}
