/*
 * Checks DsnGlobal.GetGraphFromData, which turns a "~"-separated shape string into an SKPath,
 * rotates it by the given degrees, then moves it to the given point. Also checks
 * GraphPath.DrawPic, which draws a hex-encoded image onto a canvas. Bounds are compared within
 * 0.001.
 */
using System;
using System.Reflection;
using DranoTro.Model;
using SkiaSharp;
using Xunit;

namespace DranoTro.Online.Tests
{
    public class GraphTests
    {
        [Theory]
        [InlineData("Path~M0 0 L10 20", 80, 50, 100, 60)]
        [InlineData("Oval~40~20", 90, 30, 110, 70)]
        [InlineData("Oblong~40~20", 90, 30, 110, 70)]
        [InlineData("Rec~40~20~2", 90, 30, 110, 70)]
        [InlineData("Arc~40~20~0~90", 90, 50, 100, 70)]
        [InlineData("Circle~5", 95, 45, 105, 55)]
        [InlineData("Pic~0", 0, 0, 0, 0)]
        public void GetGraphFromData_turns_and_moves_each_kind(string data, float left, float top, float right, float bottom)
        {
            // Worked example: M0 0 L10 20 spans 0..10 by 0..20. Rotating 90 degrees maps x,y to
            // -y,x, giving -20..0 by 0..10, and moving by 100,50 gives 80..100 by 50..60.
            SKRect bounds = DsnGlobal.GetGraphFromData(data, 90, new SKPoint(100, 50)).Bounds;

            Assert.Equal(new[] { left, top, right, bottom }, new[] { bounds.Left, bounds.Top, bounds.Right, bounds.Bottom }, (a, b) => Math.Abs(a - b) < 0.001);
        }

        [Fact]
        public void GetGraphFromData_stacks_text_lines()
        {
            SKRect one = DsnGlobal.GetGraphFromData("Text~LEFT~10~false~AB", 0, new SKPoint(100, 50)).Bounds;
            SKRect two = DsnGlobal.GetGraphFromData("Text~LEFT~10~false~AB\nAB", 0, new SKPoint(100, 50)).Bounds;

            Assert.True(one.Width > 0 && one.Height > 0);
            Assert.True(two.Height > one.Height);
        }

        [Fact]
        public void GetGraphFromData_turns_text_by_its_rotation_once()
        {
            SKPath upright = DsnGlobal.GetGraphFromData("Text~LEFT~10~false~ABCD", 0, new SKPoint());
            upright.Transform(SKMatrix.CreateRotationDegrees(90));
            // Rotating the upright text by hand must match asking for rotation 90, so the rotation
            // is applied exactly once.
            SKRect expected = upright.Bounds, turned = DsnGlobal.GetGraphFromData("Text~LEFT~10~false~ABCD", 90, new SKPoint()).Bounds;

            Assert.Equal(new[] { expected.Left, expected.Top, expected.Right, expected.Bottom }, new[] { turned.Left, turned.Top, turned.Right, turned.Bottom }, (a, b) => Math.Abs(a - b) < 0.001);
        }

        [Fact]
        public void DrawPic_draws_the_picture_and_releases_its_bitmap()
        {
            string hex;
            using (SKBitmap red = new SKBitmap(2, 2))
            {
                red.Erase(SKColors.Red);
                // The 2x2 red bitmap is encoded, as PNG by default, and written as hex digits with
                // no dashes, the form Pic holds.
                hex = BitConverter.ToString(SKImage.FromBitmap(red).Encode().ToArray()).Replace("-", "");
            }
            GraphPath graph = new GraphPath();
            using (SKBitmap target = new SKBitmap(8, 8))
            using (SKCanvas canvas = new SKCanvas(target))
            {
                graph.DrawPic(canvas, new SchPicGraph { Pic = hex, StartPoint = new float[] { 0, 0 }, EndPoint = new float[] { 4, 4 } });
                // The picture is stretched over 0,0 to 4,4, so pixel 3,3 is red and pixel 5,5
                // stays transparent.
                Assert.Equal(SKColors.Red, target.GetPixel(3, 3));
                Assert.Equal(0, target.GetPixel(5, 5).Alpha);
            }
            // The private _bitmap field is read by reflection, and a zero handle means the bitmap
            // was disposed after drawing.
            SKBitmap drawn = (SKBitmap)typeof(GraphPath).GetField("_bitmap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(graph);
            Assert.Equal(IntPtr.Zero, drawn.Handle);
        }

        [Fact]
        public void GetGraphFromData_of_an_unknown_kind_throws()
        {
            Assert.Throws<ArgumentException>(() => DsnGlobal.GetGraphFromData("Star~5", 0, new SKPoint()));
        }
    }
}
