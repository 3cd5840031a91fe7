// A row that scrolls sideways: dragged with the mouse (dragSpeed times the pointer's move), it glides on
// after release and slows down (a larger inertiaStrength glides longer). Used by OneSite's horizontal grids.
export default class HorizontalScroll {
    constructor(id, { dragSpeed = 1, inertiaStrength = 10 } = {}) {
        this.element = document.getElementById(id);
        this.dragSpeed = dragSpeed;
        this.friction = 1 - 1 / Math.max(inertiaStrength, 2);
    }

    init() {
        const el = this.element;
        if (!el) return;
        let lastX = 0, velocity = 0, dragging = false, frame = 0;
        const glide = () => {
            velocity *= this.friction;
            el.scrollLeft -= velocity;
            if (Math.abs(velocity) > 0.5) frame = requestAnimationFrame(glide);
        };
        el.addEventListener('pointerdown', e => {
            dragging = true; lastX = e.clientX; velocity = 0;
            cancelAnimationFrame(frame);
            el.setPointerCapture(e.pointerId);
        });
        el.addEventListener('pointermove', e => {
            if (!dragging) return;
            velocity = (e.clientX - lastX) * this.dragSpeed;
            lastX = e.clientX;
            el.scrollLeft -= velocity;
        });
        const release = () => {
            if (!dragging) return;
            dragging = false;
            frame = requestAnimationFrame(glide);
        };
        el.addEventListener('pointerup', release);
        el.addEventListener('pointercancel', release);
    }
}
