// Upload managers, one per FileUploadProvider: they pick files, hash them (SHA-256, hex) and send
// each whole file to the url the server hands out, reporting back to the provider.
const managers = new Map();

export function createManager(providerId, dotNetRef, keepObjectUrl) {
    managers.set(providerId, new UploadManager(providerId, dotNetRef, keepObjectUrl));
}

export function disposeManager(providerId) {
    managers.get(providerId)?.dispose();
    managers.delete(providerId);
}

export function invokeManagerMethod(providerId, method, ...args) {
    return managers.get(providerId)[method](...args);
}

const mediaTypeOf = type => type.startsWith('video/') ? 1 : type.startsWith('audio/') ? 2 : 0;

function readMetadata(url, mediaType) {
    return new Promise(resolve => {
        if (mediaType === 0) {
            const image = new Image();
            image.onload = () => resolve({ width: image.naturalWidth, height: image.naturalHeight });
            image.onerror = () => resolve({});
            image.src = url;
        } else {
            const video = document.createElement('video');
            video.preload = 'metadata';
            video.onloadedmetadata = () => resolve({ width: video.videoWidth, height: video.videoHeight, videoDuration: video.duration });
            video.onerror = () => resolve({});
            video.src = url;
        }
    });
}

async function hashFile(file) {
    const digest = await crypto.subtle.digest('SHA-256', await file.arrayBuffer());
    return [...new Uint8Array(digest)].map(b => b.toString(16).padStart(2, '0')).join('');
}

class UploadManager {
    constructor(providerId, dotNetRef, keepObjectUrl) {
        this.providerId = providerId;
        this.dotNetRef = dotNetRef;
        this.keepObjectUrl = keepObjectUrl;
        this.tasks = new Map();
    }

    createUploadTasks(multiple, accept) {
        return new Promise(resolve => {
            const input = document.createElement('input');
            input.type = 'file';
            input.multiple = multiple;
            if (accept) input.accept = accept;
            input.addEventListener('cancel', () => resolve([]));
            input.addEventListener('change', () => Promise.all([...input.files].map(file => this.createTask(file))).then(resolve));
            input.click();
        });
    }

    async createTask(file) {
        const objectUrl = URL.createObjectURL(file);
        const mediaType = mediaTypeOf(file.type);
        const task = {
            id: crypto.randomUUID(), providerId: this.providerId, fileName: file.name, fileSize: file.size,
            fileType: file.type, objectUrl, mediaType, ...await readMetadata(objectUrl, mediaType)
        };
        this.tasks.set(task.id, { file, objectUrl });
        return task;
    }

    computeHash(taskId) {
        hashFile(this.tasks.get(taskId).file).then(
            hash => this.dotNetRef.invokeMethodAsync('OnHashCompleted', taskId, hash, null),
            error => this.dotNetRef.invokeMethodAsync('OnHashCompleted', taskId, null, String(error)));
    }

    startUpload(taskId, url) {
        const entry = this.tasks.get(taskId);
        const xhr = entry.xhr = new XMLHttpRequest();
        let progress = 0;
        const fail = error => this.dotNetRef.invokeMethodAsync('OnUploadProgress', taskId, progress, error);
        xhr.upload.onprogress = e => {
            if (!e.lengthComputable) return;
            progress = Math.floor(e.loaded * 100 / e.total);
            this.dotNetRef.invokeMethodAsync('OnUploadProgress', taskId, progress, null);
        };
        xhr.onload = () => xhr.status >= 200 && xhr.status < 300
            ? this.dotNetRef.invokeMethodAsync('OnUploadCompleted', taskId)
            : fail(`${xhr.status} ${xhr.responseText || xhr.statusText}`);
        xhr.onerror = () => fail('network_error');
        xhr.ontimeout = () => fail('timeout');
        xhr.onabort = () => fail('canceled');
        xhr.open('PUT', url);
        xhr.send(entry.file);
    }

    removeTask(taskId) {
        const entry = this.tasks.get(taskId);
        if (!entry) return;
        this.tasks.delete(taskId);
        entry.xhr?.abort();
        if (!this.keepObjectUrl) URL.revokeObjectURL(entry.objectUrl);
    }

    dispose() {
        for (const taskId of [...this.tasks.keys()]) this.removeTask(taskId);
    }
}
