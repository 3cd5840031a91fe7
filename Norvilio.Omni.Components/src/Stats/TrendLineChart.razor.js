// The stats cards' trend line (TrendLineChart.razor): the values drawn left to right across the
// canvas, scaled between their lowest and highest.
export function drawTrendLine(canvas, values, color, width) {
    const ctx = canvas.getContext('2d');
    const { width: w, height: h } = canvas;
    ctx.clearRect(0, 0, w, h);
    const min = Math.min(...values), max = Math.max(...values);
    const pad = width + 1;
    const x = i => pad + i * (w - 2 * pad) / (values.length - 1);
    const y = v => max === min ? h / 2 : h - pad - (v - min) * (h - 2 * pad) / (max - min);
    ctx.beginPath();
    values.forEach((v, i) => i === 0 ? ctx.moveTo(x(i), y(v)) : ctx.lineTo(x(i), y(v)));
    ctx.strokeStyle = color;
    ctx.lineWidth = width;
    ctx.lineJoin = 'round';
    ctx.stroke();
}
