/*
 * Builds inline CSS style strings for decorative backgrounds: a repeating grid tile drawn as an
 * SVG data URL, and a random ribbon-shaped clip-path polygon. The clip-path runs a fixed pipeline
 * in which each stage returns a new list: walk a random skeleton, widen it into a strip outline,
 * jitter the vertices, scale them around their bounding-box centre, shift them, then clamp them to
 * percentages. All randomness comes from one shared generator, so each call gives a different
 * shape.
 */
namespace Norvilio.OneSite.Components;

using System;
using System.Linq;
using System.Collections.Generic;

public class BackgroundGenerator
{
    private static readonly Random _random = Random.Shared;

    /// <summary>
    /// The square overload passes cellSize as both width and height. The SVG uses only single
    /// quotes, so it can sit inside the double-quoted url(...).
    /// </summary>
    public static string ToGridSvgBackgroundStyle(int cellSize = 32, string strokeColor = "rgb(15 23 42 / 0.04)")
    {
        return $"background:url(\"data:image/svg+xml;utf8,{GenerateGridSvg(cellSize, cellSize, strokeColor)}\");";
    }

    public static string ToGridSvgBackgroundStyle(int cellWidth, int cellHeight, string strokeColor = "rgb(15 23 42 / 0.04)")
    {
        return $"background:url(\"data:image/svg+xml;utf8,{GenerateGridSvg(cellWidth, cellHeight, strokeColor)}\");";
    }

    /// <summary>
    /// Each tile draws only its top edge and right edge, and repeating the tile fills in the full
    /// grid. For 32×32 the path is "M0 .5H31.5V32": a line along y=0.5 to x=31.5, then straight
    /// down to the bottom. The half-pixel positions put a 1px stroke on pixel centres. Invariant
    /// formatting keeps '.' as the decimal separator whatever the culture.
    /// </summary>
    private static string GenerateGridSvg(int cellWidth = 32, int cellHeight = 32, string strokeColor = "rgb(15 23 42 / 0.04)")
    {
        float offset = cellWidth - 0.5f; // to align the lines with the edges of the cells
        return FormattableString.Invariant($"<svg xmlns='http://www.w3.org/2000/svg' width='{cellWidth}' height='{cellHeight}' viewBox='0 0 {cellWidth} {cellHeight}' fill='none' stroke='{strokeColor}'><path d='M0 .5H{offset:F1}V{cellHeight}'/></svg>");
    }

    public static string ToRandomClipPathStyle(
    double scale = 1,
    double xOffset = 0,
    double yOffset = 0,
    int skeletonPointsCount = 8,
    double minThickness = 10,
    double maxThickness = 25,
    double directionChangeChance = 0.5)
    {
        // Запобігаємо невалідним діапазонам
        scale = Math.Clamp(scale, 0.5, 1.2);
        xOffset = Math.Clamp(xOffset, -40, 40);
        yOffset = Math.Clamp(yOffset, -40, 40);
        skeletonPointsCount = Math.Clamp(skeletonPointsCount, 4, 10);
        minThickness = Math.Clamp(minThickness, 8, 18);
        // The lower bound depends on the clamped minThickness, which is at most 18, so the range
        // is never inverted and the strip is always at least 5 units wider at its thickest than at
        // its thinnest allowed value.
        maxThickness = Math.Clamp(maxThickness, minThickness + 5, 30);
        directionChangeChance = Math.Clamp(directionChangeChance, 0.2, 0.6);

        var points = GenerateCurvedSkeleton(skeletonPointsCount, directionChangeChance);
        var manualPoints = GenerateStripFromSkeleton(points, minThickness, maxThickness);
        var distortedPoints = DistortVertices(manualPoints, distortionStrength: 3.0);
        var scaledPoints = ScaleVertices(distortedPoints, scale);
        var offsetPoints = OffsetVertices(scaledPoints, xOffset, yOffset);

        // Генеруємо рядок polygon(...)
        var polygons = offsetPoints
        .Select(v => FormattableString.Invariant($"{Math.Clamp(v.X, 0, 100):F1}% {Math.Clamp(v.Y, 0, 100):F1}%"))
        .ToList();
        return $"clip-path:polygon({string.Join(", ", polygons)});";
    }

    /// <summary>
    /// Returns pointCount points starting at (50,50), with a random initial heading. Before each
    /// step the heading may turn, with the given probability, by 30° to 150° left or right. Each
    /// step is 15 to 35 units long, so 8 points give 7 segments.
    /// </summary>
    static List<(double X, double Y)> GenerateCurvedSkeleton(int pointCount, double directionChangeChance)
    {
        List<(double X, double Y)> points = new List<(double, double)>();
        double currentX = 50, currentY = 50;
        points.Add((currentX, currentY));
        double currentAngle = _random.NextDouble() * 360; // Випадковий початковий кут
        double currentRadian = currentAngle * Math.PI / 180.0;

        // Налаштування кривизни
        double minSegmentLength = 15.0;
        double maxSegmentLength = 35.0;

        for (int i = 1; i < pointCount; i++)
        {
            // Випадково вирішуємо, чи збільшиться кривизна
            if (_random.NextDouble() < directionChangeChance)
            {
                // Додаємо випадкове відхилення кута (від 30° до 150°)
                double angleDeviation = 30 + _random.NextDouble() * 120;
                // Вибираємо напрямок відхилення (вліво або вправо)
                angleDeviation *= _random.NextDouble() > 0.5 ? 1 : -1;

                currentAngle += angleDeviation;
                currentRadian = currentAngle * Math.PI / 180.0;
            }

            // Довжина поточного кроку
            double segmentLength = minSegmentLength + _random.NextDouble() * (maxSegmentLength - minSegmentLength);

            // Формуємо нову точку
            double nextX = points.Last().X + segmentLength * Math.Cos(currentRadian);
            double nextY = points.Last().Y + segmentLength * Math.Sin(currentRadian);

            points.Add((nextX, nextY));
        }
        return points;
    }

    // Оновлена функція генерації смужки: кожна пара перпендикулярних точок лежить на одній лінії
    static List<(double X, double Y)> GenerateStripFromSkeleton(List<(double X, double Y)> skeleton, double minThickness, double maxThickness)
    {
        List<(double X, double Y)> leftPoints = new List<(double X, double Y)>();
        List<(double X, double Y)> rightPoints = new List<(double X, double Y)>();

        // Проходимо по кожному скелетному відрізку
        for (int i = 0; i < skeleton.Count; i++)
        {
            // Поточна точка скелета
            var current = skeleton[i];
            // Наступна точка: якщо поточна не остання, беремо наступну; інакше — для замкненого контуру беремо першу точку
            var next = (i != skeleton.Count - 1) ? skeleton[i + 1] : skeleton[0];

            // Напрямок (дотична) лінії
            double dx = next.X - current.X;
            double dy = next.Y - current.Y;
            double length = Math.Max(Math.Sqrt(dx * dx + dy * dy), 0.1);  // щоб уникнути ділення на нуль
            // Нормалізовані компоненти напряму
            double tx = dx / length;
            double ty = dy / length;
            // Обчислюємо нормальні вектори (перпендикуляри) до дотичної
            // Ліва нормаль: (-ty, tx)
            double nLeftX = -ty;
            double nLeftY = tx;
            // Права нормаль: (ty, -tx)
            double nRightX = ty;
            double nRightY = -tx;
            // Вибираємо випадкову товщину
            double thickness = minThickness + _random.NextDouble() * (maxThickness - minThickness);
            // Обчислюємо зміщення від центру контуру (вздовж нормалей)
            double halfThickness = thickness / 2.0;
            // Отримуємо нові точки, що знаходяться на відповідних перпендикулярних лініях
            double leftX = current.X + nLeftX * halfThickness;
            double leftY = current.Y + nLeftY * halfThickness;

            double rightX = current.X + nRightX * halfThickness;
            double rightY = current.Y + nRightY * halfThickness;

            leftPoints.Add((leftX, leftY));
            rightPoints.Add((rightX, rightY));
        }

        // Формуємо замкнений полігон: спочатку всі ліві точки, потім праві в зворотному порядку
        return leftPoints
            .Concat(rightPoints.AsEnumerable().Reverse())
            .ToList();

    }

    static List<(double X, double Y)> DistortVertices(
    List<(double X, double Y)> vertices,
    double distortionStrength)
    {
        return vertices.Select(v =>
        {
            // Each axis gets an independent offset, uniform in [-strength, strength), so with 3.0
            // a vertex moves by up to 3 units in x and in y.
            double dx = (_random.NextDouble() * 2 - 1) * distortionStrength;
            double dy = (_random.NextDouble() * 2 - 1) * distortionStrength;
            return (X: v.X + dx, Y: v.Y + dy);
        }).ToList();
    }

    /// <summary>
    /// Scales about the bounding-box centre rather than the origin, so the shape stays in place.
    /// Example: centre 50 and scale 0.5 move a vertex at 70 to 60.
    /// </summary>
    static List<(double X, double Y)> ScaleVertices(
        List<(double X, double Y)> vertices,
        double scale)
    {
        // Визначаємо центр через межі вершин
        double minX = vertices.Min(v => v.X);
        double maxX = vertices.Max(v => v.X);
        double minY = vertices.Min(v => v.Y);
        double maxY = vertices.Max(v => v.Y);

        double centerX = (minX + maxX) / 2;
        double centerY = (minY + maxY) / 2;

        return vertices.Select(v =>
        {
            double dx = v.X - centerX;
            double dy = v.Y - centerY;
            return (
                X: centerX + dx * scale,
                Y: centerY + dy * scale
            );
        }).ToList();
    }

    /// <summary>
    /// Runs after scaling, so the ±40 shift is not itself scaled.
    /// </summary>
    static List<(double X, double Y)> OffsetVertices(
    List<(double X, double Y)> vertices,
    double xOffset,
    double yOffset)
    {
        return vertices.Select(v =>
        (
            X: v.X + xOffset,
            Y: v.Y + yOffset
        )).ToList();
    }
}
